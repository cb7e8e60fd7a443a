// Plays the COM client: dotnet run --project examples/Client -- HOST PORT USER PASSWORD
using System;
using RemoteDataBridge;

var bridge = new KNmHctor();
bridge.Set_Appserver(args[0], args[1]);
int result = bridge.ProgramLogin(new object[] { args[2], args[3] }, out object dataOut, out string error);
Console.WriteLine($"ProgramLogin: {result} {error}");
if (result == 0)
{
    Console.WriteLine($"Server date: {bridge.BuscarFechaServidor()}");
    Console.WriteLine($"Providers: {bridge.AS_GetProviderNames()}");
}
bridge.Dispose();
