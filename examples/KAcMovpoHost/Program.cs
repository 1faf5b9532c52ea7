// Plays the Delphi MIDAS client's part: drives KAcMovpo as its IAppServer.
// Usage: mono KAcMovpoHost.exe host:port service user password
using System;
using KAcMovpoBD;

namespace KAcMovpoHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            KAcMovpo kactus = new KAcMovpo();
            kactus.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            // ProgramLogin returns 1 on failure with the reason in error; the client is disposed
            // before leaving.
            if (kactus.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1)
            {
                Console.WriteLine("Error de ingreso: " + error);
                kactus.Dispose();
                return;
            }
            // On success datos holds an object array, joined here for display.
            Console.WriteLine("Ingreso: " + string.Join(",", (object[])datos));

            int errores;
            object owner = null;
            // The delta is newline-separated records; owner starts null and is passed by ref.
            kactus.AS_ApplyUpdates("clientes", "Ana Pérez\nLuis Gómez", 0, out errores, ref owner);
            int cuantos;
            object parametros = DBNull.Value;
            // A Count of -1 asks for every record, an empty CommandText filters nothing, and
            // cuantos receives how many came back.
            object registros = kactus.AS_GetRecords("clientes", -1, out cuantos, 0, "", ref parametros, ref owner);
            Console.WriteLine("Registros de clientes (" + cuantos + "):\n" + registros);
            Console.WriteLine("Fecha del servidor: " + kactus.BuscarFechaServidor());
            kactus.Dispose();
        }
    }
}
