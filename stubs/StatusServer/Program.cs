// Stand-in for the game's status server: listens on 127.0.0.1 at the port it is given, prints each
// request's query parameters and answers every request with the words it was started with.
// Run: dotnet run --project stubs/StatusServer -- PORT [WORD ...]   (for example aee=1 aew=0 ael=1)
using System;
using System.Net;
using System.Text;

public static class Program
{
    public static void Main(string[] args)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
        listener.Start();
        byte[] reply = Encoding.UTF8.GetBytes(string.Join(" ", args, 1, args.Length - 1));
        Console.WriteLine("status server on 127.0.0.1:" + args[0]);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            var query = context.Request.QueryString;
            foreach (string key in query.AllKeys) Console.WriteLine(key + "=" + query[key]);
            Console.WriteLine();
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }
    }
}
