// Stand-in for the student app (StudentAppFinal.exe), another program: it appends the arguments
// it was started with, joined by " | ", as one line to StudentAppFinal.log in its working folder.
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace StudentAppFinal
{
    class Program
    {
        static void Main(string[] args)
        {
            string line = string.Join(" | ", args);
            byte[] bytes = Encoding.UTF8.GetBytes(line + Environment.NewLine);
            using (FileStream log = new FileStream("StudentAppFinal.log", FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
            {
                // Instances start together: a lock on the file keeps their lines whole.
                while (true)
                {
                    try
                    {
                        log.Lock(0, 1);
                        break;
                    }
                    catch (IOException)
                    {
                        Thread.Sleep(10);
                    }
                }
                log.Seek(0, SeekOrigin.End);
                log.Write(bytes, 0, bytes.Length);
                log.Flush();
                log.Unlock(0, 1);
            }
            Console.WriteLine(line);
        }
    }
}
