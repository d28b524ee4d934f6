// Stand-in for the Master Driver App, a server that commands other machines: it hosts
// http://127.0.0.1:8897/MasterInstructionService/ for LoadTestApp's IMasterTestService contract.
// Arguments (the test handed out): instances id time(h:mm) participant group projectName projectDescription.
// Each IP gets that test once, then "No"; with no test, always "No". Runs until Enter is pressed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.ServiceModel;

namespace MasterDriverApp
{
    [ServiceContract(Name = "IMasterTestService", Namespace = "http://tempuri.org/")]
    public interface IMasterTestService
    {
        [OperationContract]
        string[] runTest(string ip);

        [OperationContract]
        string getTime();
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class MasterTestService : IMasterTestService
    {
        public static string[] test;
        private readonly HashSet<string> served = new HashSet<string>();

        public string[] runTest(string ip)
        {
            string[] answer = test != null && served.Add(ip) ? test : new[] { "No" };
            Console.WriteLine("runTest(" + ip + ") -> " + string.Join(" | ", answer));
            return answer;
        }

        public string getTime()
        {
            string time = DateTime.Now.ToString("h:mm:ss tt", CultureInfo.InvariantCulture);
            Console.WriteLine("getTime() -> " + time);
            return time;
        }
    }

    class Program
    {
        static void Main(string[] args)
        {
            MasterTestService.test = args.Length == 7 ? args : null;
            string address = "http://127.0.0.1:8897/MasterInstructionService/";
            ServiceHost host = new ServiceHost(new MasterTestService());
            host.AddServiceEndpoint(typeof(IMasterTestService), new BasicHttpBinding(), address);
            host.Open();
            Console.WriteLine("Master Driver App stand-in listening on " + address);
            Console.ReadLine();
            host.Close();
        }
    }
}
