// Android's part: creates MainApplication and MainActivity on the device, starts them with an Intent
// (extra ext_param from the first argument), then runs the device commands read from standard input.
using System;
using System.Linq;
using Android.Content;
using Android.Runtime;
using WeldeRex.Teacher.Droid;

public static class Program
{
    public static Android.Device Launch(string extParam = null)
    {
        var device = Android.Device.Start();
        device.Run(() =>
        {
            new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
            var intent = new Intent();
            if (extParam != null) intent.PutExtra("ext_param", extParam);
            device.StartActivity(new MainActivity(), intent);
        });
        return device;
    }

    static void Main(string[] args)
    {
        using var device = Launch(args.FirstOrDefault());
        Write(device.Execute(""));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Write(device.Execute(line));
            if (line.Trim() == "quit") break;
        }
    }

    static void Write(string output)
    {
        if (output.Length > 0) Console.WriteLine(output);
    }
}
