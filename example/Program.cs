// Does the Delphi client's part: creates KNmAcdis (the client goes through COM by its ProgId),
// logs in and makes the calls the client makes at start, printing each answer.
// Run: mono Example.exe host port user provider commandText
using System;
using System.Runtime.InteropServices;
using KNmAcdisBD;

namespace Example
{
    class Program
    {
        static int Main(string[] args)
        {
            KNmAcdis acdis = new KNmAcdis();
            try
            {
                acdis.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                // 1 means the server refused the login, and error holds its reason.
                if (acdis.ProgramLogin(new object[] { args[2] }, out dataOut, out error) == 1)
                {
                    Console.WriteLine("Error: " + error);
                    return 1;
                }
                Console.WriteLine("Fecha del servidor: " + acdis.BuscarFechaServidor());
                Midas.IAppServer appServer = acdis;
                Console.WriteLine("Proveedores: " + appServer.AS_GetProviderNames());
                int recsOut;
                // DBNull stands for no parameters; KNmAcdis sends it as one empty string.
                object parametros = DBNull.Value;
                object ownerData = null;
                object datos = appServer.AS_GetRecords(args[3], -1, out recsOut, 0, args[4], ref parametros, ref ownerData);
                Console.WriteLine("Registros (" + recsOut + "): " + datos);
                return 0;
            }
            catch (COMException ex)
            {
                // Server faults reach here as COMException carrying the fault text.
                Console.WriteLine("Error: " + ex.Message);
                return 1;
            }
            finally
            {
                // Runs on every return path and closes the channel.
                acdis.Dispose();
            }
        }
    }
}
