// Example caller: sends one announcement to the host in VoiceSetting.xml and prints the result.
#:project ../src/CallNuber.csproj
using CallNuber;

if (args.Length < 3)
{
    Console.WriteLine("usage: <number> <patient> <department> [waiting names...]");
    return;
}
Console.WriteLine(new Callnumber().SendContentToXiaoMi(args[0], args[1], args[2], args.Skip(3).ToList(), DateTime.Now));
