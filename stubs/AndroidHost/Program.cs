// The start: stand-in for Android and MainActivity. It runs the real App and reads a person's
// commands from standard input, one a line, printing the screen after each (see README).
// Usage: [--properties FILE], the file that keeps Application.Properties.
using CyleFen.AndroidHost;

var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CyleFen", "properties.json");
if (args.Length == 2 && args[0] == "--properties")
{
    path = args[1];
}

try
{
    using var phone = new Phone(path);
    Console.WriteLine(phone.Screen());
    string line;
    while (!phone.Closed && (line = Console.ReadLine()) != null)
    {
        if (Console.IsInputRedirected)
        {
            Console.WriteLine("> " + line);
        }
        Console.WriteLine(phone.Run(line));
    }
    phone.Quit();
    return 0;
}
catch (AppCrashedException crash)
{
    Console.Error.WriteLine(crash.InnerException);
    return 1;
}
