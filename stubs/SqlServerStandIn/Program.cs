// A stand-in for Microsoft SQL Server holding the Gears database, not the real server:
// dotnet run --project stubs/SqlServerStandIn -- <port>
// listens on 127.0.0.1 at the port and prints each statement and call it receives.
using SqlServerStandIn;

var database = new GearsDatabase(Path.Combine(AppContext.BaseDirectory, "warehouse.json"));
database.OnReceived = call => Console.WriteLine(call.Text);
using var server = new TdsServer(database, args.Length > 0 ? int.Parse(args[0]) : 1433);
Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + server.Port);
Thread.Sleep(Timeout.Infinite);
