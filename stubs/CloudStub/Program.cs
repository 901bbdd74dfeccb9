// Stand-in for the meeting cloud's REST and access servers: started on its own with
// `dotnet run --project stubs/CloudStub -- --urls http://127.0.0.1:5080`.
using System;

namespace CloudStub
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var cloud = CloudServer.Create(args);
            cloud.Store.SeedDemo();
            Console.WriteLine("stand-in cloud: demo account \"" + CloudStore.DemoAccount + "\", password \"" + CloudStore.DemoPassword + "\"");
            cloud.App.Run();
        }
    }
}
