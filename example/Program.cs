/*
 * Connects to the application server whose host:port and service name are the first two arguments
 * and logs in as the user in the third. Only on a login result of 0 does it print the server's
 * date and one record query, and that result becomes the exit code.
 */
using System;
using KNmGHCppBD;

namespace Example
{
    // Does a client program's part: Example.exe <host:port> <service> <user>
    public static class Program
    {
        public static int Main(string[] args)
        {
            KNmGHCpp server = new KNmGHCpp();
            server.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int login = server.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + error);
            if (login == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
                int recsOut;
                // Both are object variables because AS_GetRecords takes them by ref.
                object parameters = "";
                object ownerData = "";
                Console.WriteLine("AS_GetRecords: " + server.AS_GetRecords("Empleados", -1, out recsOut, 0, "select * from empleados", ref parameters, ref ownerData));
            }
            server.Dispose();
            return login;
        }
    }
}
