// Plays the ERP's part: calls one GWarehouseManagement call that takes a GearsParameter,
// then prints the messages it returns, or that the document went through.
using GearsWarehouseManagement;
using GearsParameter = GearsLibrary.Gears.GearsParameter;

if (args.Length < 3)
{
    Console.WriteLine("usage: <connection string> <call> <DocNo> [UserId] [TransType] [Factor] [Table]");
    return 2;
}
string Arg(int i) => args.Length > i ? args[i] : null;
var gp = new GearsParameter
{
    _Connection = args[0], _DocNo = args[2], _UserId = Arg(3), _TransType = Arg(4),
    _Factor = args.Length > 5 ? int.Parse(args[5]) : 0, _Table = Arg(6),
};
var call = typeof(GWarehouseManagement).GetMethod(args[1], new[] { typeof(GearsParameter) });
if (call == null)
{
    Console.WriteLine("GWarehouseManagement has no call " + args[1] + "(GearsParameter)");
    return 2;
}
string result = (string)call.Invoke(null, new object[] { gp });
Console.WriteLine(string.IsNullOrEmpty(result) ? gp._DocNo + ": done" : result);
return string.IsNullOrEmpty(result) ? 0 : 1;
