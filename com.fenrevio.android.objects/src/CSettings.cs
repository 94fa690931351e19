/*
 * Persists connection settings and login credentials in "MediaAPI.dat" under the personal folder
 * and loads them into CGlobals. It also defines a settings holder, a menu item record and a
 * lock-guarded dictionary wrapper. ReadSettings and WriteSettings share one layout: server, port,
 * user name, password, device, one per line in that order, so changing either side requires
 * changing the other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Webkit;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using com.fenrevio.android.objects.MediaAPI;

namespace com.fenrevio.android.objects
{
    /// <summary>
    /// Settings holder that starts with an empty server and port and login turned off.
    /// </summary>
    public class CAppSetting
    {
        public string ServerIP { get; set; }
        public string Port { get; set; }



        public bool RequireLogin { get; set; }



        public CAppSetting()
        {

            ServerIP = "";
            Port = "";

            RequireLogin = false;
        }
    }

    public class CSettings
    {
        public static bool ReadSettings(Activity activity)
        {
            string fileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "MediaAPI.dat");
            if (File.Exists(fileName))
            {
                StreamReader sr = new StreamReader(fileName);
                CGlobals.Settings.ServerIP = sr.ReadLine();
                CGlobals.Settings.Port = sr.ReadLine();

                CGlobals.User.UserName = sr.ReadLine();
                CGlobals.User.Password = sr.ReadLine();
                CGlobals.User.Device = sr.ReadLine();

                sr.Close();

                CGlobals.mainDBURL = "http://" + CGlobals.Settings.ServerIP + ":" + CGlobals.Settings.Port + "/MediaService.asmx";
                CGlobals.mainURI = "http://" + CGlobals.Settings.ServerIP + ":" + CGlobals.Settings.Port + "/";

                return true;

            }
            return false;
        }

        /// <summary>
        /// Creates the folder if needed, then overwrites the file with the values currently held in
        /// CGlobals.Settings and CGlobals.User, in the order ReadSettings expects.
        /// </summary>
        public static void WriteSettings(Activity activity, string serverIP, string port, string userName, string password)
        {
            string fileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "MediaAPI.dat");
            if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)))
            {
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
            }

            StreamWriter sw = new StreamWriter(fileName);
            sw.WriteLine(CGlobals.Settings.ServerIP);
            sw.WriteLine(CGlobals.Settings.Port);

            sw.WriteLine(CGlobals.User.UserName);
            sw.WriteLine(CGlobals.User.Password);
            sw.WriteLine(CGlobals.User.Device);

            sw.Close();

        }
    }

    public class CMenuItem{
		public string CategoryID { get; set; }
		public string Image { get; set; }
		public string Text { get; set; }
	}

    /// <summary>
    /// Dictionary wrapper in which each Put, Get and Remove holds one lock, so single calls from
    /// different threads do not interleave. Put overwrites an existing key, and Get returns
    /// default(TValue) for a missing key.
    /// </summary>
    public class HashTable<TKey, TValue>
    {
        object lockObj = new Object();
        Dictionary<TKey, TValue> hashset = new Dictionary<TKey, TValue>();

        public void Put(TKey key, TValue value)
        {
            lock (lockObj)
            {
                if (hashset.ContainsKey(key)) {
                    hashset[key] = value;
                }
                else {
                    hashset.Add(key, value);
                }
            }
        }

        public TValue Get(TKey key)
        {
            TValue ret = default(TValue);
            lock (lockObj)
            {
                if (hashset.ContainsKey(key)) {
                    ret = hashset[key];
                }
            }
            return ret;
        }

        public void Remove(TKey key)
        {

            lock (lockObj)
            {
                hashset.Remove(key);
            }

        }
    }
}
