// A COM client's part, in C#: connect, log in, write and read provider rows, call the server.
// Usage: mono Example.exe HOST:PORT KNmMefnaWCF USER PASSWORD
using System;
using KNmMefnaBD;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            KNmMefna bridge = new KNmMefna();
            // Set_Appserver gets host:port and the service name ahead of ProgramLogin, in the
            // order the usage line gives the arguments.
            bridge.Set_Appserver(args[0], args[1]);
            object login;
            string error;
            int code = bridge.ProgramLogin(new object[] { args[2], args[3] }, out login, out error);
            Console.WriteLine("ProgramLogin: " + code + " " + error);
            // Code 1 is taken as a refused login and ends the program. The error text is printed
            // in either case.
            if (code == 1) return;

            int errors, count;
            // Both values go by ref, so the calls may replace them. Params starts as DBNull.Value,
            // meaning no parameters.
            object owner = null, parameters = DBNull.Value;
            bridge.AS_ApplyUpdates("clientes", new object[] { "1;Ana", "2;Luis" }, 0, out errors, ref owner);
            // Count -1 asks for every row, and count receives how many came back.
            object records = bridge.AS_GetRecords("clientes", -1, out count, 0, "", ref parameters, ref owner);
            Console.WriteLine("AS_GetRecords: " + count + " rows: " + string.Join(" | ", (object[])records));

            object echo;
            int length = bridge.Generic(new object[] { "hola", 42 }, out echo);
            // The returned length and the output array are printed as received.
            Console.WriteLine("Generic: " + length + " " + string.Join(", ", (object[])echo));
            Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());
            bridge.Dispose();
        }
    }
}
