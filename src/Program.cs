/*
 * Reads a master host address from Test_config.txt and connects to a WCF service on port 8897 over
 * basic HTTP. It fetches the master's time, passes it to UpdateTime, then polls every five seconds
 * for a test assignment. When a poll returns an instance count and a launch time, the timer thread
 * busy-waits until the local "h:mm" clock shows that time, then starts that many
 * StudentAppFinal.exe processes with quoted arguments. masterClient is assigned before StartTimer,
 * so callbacks always find it set while Main waits on console input.
 */
using LoadTestApp.MasterTestService;
using MyLibrary.Utilities;
using System;
using System.IO;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;

namespace LoadTestApp
{

    class Program
    {
        static MasterTestServiceClient masterClient;
        /// <summary>
        /// Stays null when Test_config.txt is absent, which leaves the host part of the URL empty.
        /// </summary>
        private static string MasterDriverApp_IP;
        static System.Timers.Timer timer;
        /// <summary>
        /// Elapsed keeps firing at this interval even while an earlier callback is still blocked in
        /// checkAction, so callbacks can run at the same time.
        /// </summary>
        private static int intervalMilliseconds = 5000;
        static void Main(string[] args)
        {


            try
            {


                loadConfiguresIP();
                string baseAddress = "http://" + MasterDriverApp_IP + ":8897/MasterInstructionService/";
                Console.WriteLine(baseAddress);


                BasicHttpBinding basicHttpBinding = new BasicHttpBinding();
                EndpointAddress address = new EndpointAddress(baseAddress);

                masterClient = new MasterTestServiceClient(basicHttpBinding, address);

                Console.ForegroundColor = ConsoleColor.Blue;
                Console.WriteLine("Please Wait!  Connecting with Master Driver App........ ");

                // First remote call, so a connection failure jumps to the catch below and the
                // timer is never started.
                string time = masterClient.getTime();
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine("Connected with Master Testing Application ");




                // Runs before polling starts, because checkAction compares the launch time from
                // the master with this machine's own clock.
                UpdateTime(time);




                StartTimer();
                string exit;
                // Main thread only waits here; polling goes on in timer callbacks until "exit" or
                // "EXIT" is typed.
                do
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("Enxter EXIT| exit to terminate ");

                    exit = Console.ReadLine();

                    Console.ForegroundColor = ConsoleColor.White;
                }
                while (exit != "exit" && exit != "EXIT");


                Console.WriteLine("Applicatio is terminated ");
                Console.ReadKey();

            }

            catch (Exception es)

            {
                Console.WriteLine("Failed to connect with master driver app " + es.Message);
                Console.ReadKey();
            }

        }
        private static void loadConfiguresIP()
        {
            // Trim removes a trailing newline that the file may end with, so only the host text
            // goes into the URL.
            if (File.Exists("Test_config.txt"))
            {
                var configBytes = File.ReadAllBytes("Test_config.txt");
                MasterDriverApp_IP = Encoding.Default.GetString(configBytes).Trim();
            }
        }
        public static void StartTimer()
        {
            timer = new System.Timers.Timer(intervalMilliseconds);

            timer.Elapsed += new ElapsedEventHandler(onTimerEvent);

            timer.Enabled = true;
            timer.Start();



            Console.WriteLine("Timer Started...");
        }

        /// <summary>
        /// Every exception from generateTest, rethrown by its catch, is reported as the master
        /// being offline, whatever the actual cause.
        /// </summary>
        private static void onTimerEvent(Object sender, ElapsedEventArgs e)
        {
            try
            {
                generateTest();
            }
            catch (Exception es)
            {

                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("Master Application is is Offline ");
            }
        }

        private static void generateTest()
        {
            try
            {

        

            // Reply layout: [0] instance count or "No", [1] id, [2] launch time, [3] participant,
            // [4] group, [5] project name, [6] description.
            string[] values = masterClient.runTest(Utilities.myIP());

                if (values[0] == "No")
                {

                    return;
                }


            string id = values[1];
            string time = values[2];


            string participant = values[3];
            string group = values[4];
            string projectName = values[5];
            string projectDescription = values[6];

            string testTime = masterClient.getTime();

            // Any value other than "No" must be numeric, or int.Parse throws and the callback
            // reports the master offline.
            int instances = int.Parse(values[0]);

            
                if (checkAction(time))
                {
                    // Proceed to launch the app 
                    Console.WriteLine("Starting...." + instances + " Instances");


                    for (int i = 0; i < instances; i++)
                    {
                        // Each value is quoted separately, so a description containing spaces or
                        // quotes still arrives as a single argument.
                        string insertParameters = " " + QuoteArgument(participant) + " " + QuoteArgument(group) + " " + QuoteArgument(id) + " " + QuoteArgument(projectName) + " " + QuoteArgument(projectDescription);
                        System.Diagnostics.Process.Start("StudentAppFinal.exe", insertParameters);
                        Console.WriteLine("Instance Created " + (i + 1));

                    }

                }
                
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Follows Windows command-line escaping: backslashes are doubled only before a quote, so
        /// a\"b becomes "a\\\"b" and C:\dir stays "C:\dir".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }

            StringBuilder quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    quoted.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    quoted.Append('\\', backslashes);
                }
                backslashes = 0;
                quoted.Append(c);
            }
            // A trailing run of backslashes is doubled so the closing quote is not escaped;
            // C:\dir\ becomes "C:\dir\\".
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }

        private static void UpdateTime(string time)
        {
            try

            {
                // Only digits, separators, spaces and AM/PM letters pass, because the value is
                // appended to a command string; anything else skips the change.
                if (time == null || !Regex.IsMatch(time, @"^[0-9:., APMapm]+$"))
                {
                    Console.WriteLine("Invalid time received: " + time);
                    return;
                }

                Utilities.RunCommand("time " + time);
                Console.WriteLine("Time Resetted to " + time);

            }

            catch (Exception es)
            {
                Console.WriteLine(es.Message);
                Console.ReadKey();
            }


        }


        public static bool checkAction(string time)
        {
            Console.ForegroundColor = ConsoleColor.Green;

            Console.WriteLine("Test is running... Wait for your time [" + time + "] to launch Student App. ");


            // Spins without sleeping; "h:mm" yields, for example, "9:05" for both morning and
            // evening, and a time sent as "09:05" never matches.
            while (getCurrentTime() != time)
            {

            }

            return true;
        }

        private static string getCurrentTime()
        {
            return System.DateTime.Now.ToString("h:mm");
        }

    }
}
