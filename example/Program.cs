// Plays the desktop program's part: creates KNmLivid as its COM caller would, logs in and goes once
// through a short session.
// Usage: Example.exe HOST:PORT SERVICE USER PASSWORD
using System;
using KNmLividBD;

namespace Example
{
    static class Program
    {
        static int Main(string[] args)
        {
            var livid = new KNmLivid();
            // Set_Appserver takes HOST:PORT and the service name as two arguments and is called
            // before ProgramLogin, as the tests also do.
            livid.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            // User and password go in as the two elements of one object array; a result of 1 means
            // the login was refused, with the reason in error.
            if (livid.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) == 1)
            {
                Console.WriteLine("Login refused: " + error);
                livid.Dispose();
                return 1;
            }
            // After a successful login dataOut is an object array whose first element is the user
            // name.
            Console.WriteLine("Logged in as " + ((object[])dataOut)[0]);

            // The company code is kept by the server for this session, where later calls such as
            // Generic can see it.
            livid.AsignaEmpresa(new object[] { "01" });
            int errorCount;
            // DBNull.Value stands for no parameters, as in the tests; owner is passed by reference
            // to each provider call.
            object owner = null, parameters = DBNull.Value;
            object reply = livid.AS_ApplyUpdates("CUSTOMERS", "1;Ana Perez", 0, out errorCount, ref owner);
            // A null reply from the server arrives as DBNull.Value, which is why the reply is
            // tested for DBNull before printing.
            Console.WriteLine("AS_ApplyUpdates: " + (reply is DBNull ? "DBNull" : reply) + ", errors: " + errorCount);
            int recsOut;
            // Count -1 asks for every matching record; the command text "Ana" selects those
            // containing it.
            object records = livid.AS_GetRecords("CUSTOMERS", -1, out recsOut, 0, "Ana", ref parameters, ref owner);
            Console.WriteLine("AS_GetRecords: " + recsOut + " record(s): " + records);
            Console.WriteLine("BuscarFechaServidor: " + livid.BuscarFechaServidor());
            object genericOut;
            int count = livid.Generic(new object[] { "ping" }, out genericOut);
            Console.WriteLine("Generic: " + count + " item(s), answer: " + string.Join(" ", (object[])genericOut));
            livid.Dispose();
            return 0;
        }
    }
}
