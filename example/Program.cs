using System;
using SAFETools;

// Installs Java from .\Java.cab onto the tool volume given as the one argument, such as E:\
class Program
{
    static void Main(string[] args)
    {
        Console.WriteLine(JavaInstaller.installJava(args[0]));
    }
}
