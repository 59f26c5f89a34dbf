// Plays the MIDAS client, the host that creates AppServerProxy through COM. This machine has no COM,
// so the class is created directly, as CreateObject("KBpGaaboBD.KBpGaabo") would do on Windows.
// Arguments: host port user password provider command
using System;
using System.Runtime.InteropServices;
using AppServerBridge;

namespace Example
{
    class Example
    {
        static void Main(string[] args)
        {
            AppServerProxy proxy = new AppServerProxy();
            try
            {
                proxy.Set_Appserver(args[0], args[1]);
                object dataOut;
                string txtError;
                int result = proxy.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out txtError);
                Console.WriteLine("ProgramLogin: " + result + " " + txtError);
                if (result != 0)
                    return;
                int recsOut;
                object param = DBNull.Value;
                object ownerData = null;
                object records = proxy.AS_GetRecords(args[4], -1, out recsOut, 0, args[5], ref param, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + records + " (" + recsOut + " rows)");
                Console.WriteLine("BuscarFechaServidor: " + proxy.BuscarFechaServidor());
            }
            catch (COMException e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                proxy.Dispose();
            }
        }
    }
}
