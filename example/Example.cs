// Plays the host's part: Example.exe HOST PORT USER PASSWORD "SQL" ...
using System;
using KGnAsudkBD;

public static class Example
{
    public static int Main(string[] args)
    {
        KGnAsudk server = new KGnAsudk();
        // args[0] is the host and args[1] the port, both passed as strings.
        server.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        // A result of 1 means the login failed, and error holds the reason.
        if (server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) == 1)
        {
            Console.WriteLine(error);
            return 1;
        }
        Console.WriteLine("Server date: " + server.BuscarFechaServidor());
        // Every argument after the password runs as its own statement, and a failure prints its
        // error and goes on to the next one.
        for (int i = 4; i < args.Length; i++)
        {
            Console.WriteLine("> " + args[i]);
            // On success, dataOut is an array of rows, each an object[] whose values are printed
            // joined by " | ".
            if (server.EjecutarSQL(new object[] { args[i] }, out dataOut, out error) == 1)
                Console.WriteLine(error);
            else
                foreach (object[] row in (object[])dataOut)
                    Console.WriteLine(string.Join(" | ", row));
        }
        server.Dispose();
        return 0;
    }
}
