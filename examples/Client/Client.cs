// Does the desktop client's part: creates KNmEntid, logs in and asks the server for its date and
// provider names. Run: mono Client.exe <host> <port> <user> <password>
namespace Client
{
    using System;
    using KNmEntidBD;

    static class Program
    {
        static void Main(string[] args)
        {
            KNmEntid entid = new KNmEntid();
            entid.Set_Appserver(args[0], args[1]);
            object data_out;
            string error;
            int code = entid.ProgramLogin(new object[] { args[2], args[3] }, out data_out, out error);
            object[] items = data_out as object[];
            Console.WriteLine("ProgramLogin: " + code + " [" + (items == null ? Convert.ToString(data_out) : string.Join(", ", items)) + "] " + error);
            Console.WriteLine("BuscarFechaServidor: " + entid.BuscarFechaServidor());
            Console.WriteLine("AS_GetProviderNames: " + entid.AS_GetProviderNames());
            entid.Dispose();
        }
    }
}
