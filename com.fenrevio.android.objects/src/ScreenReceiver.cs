using System;
using Android.Content;

namespace com.fenrevio.android.objects
{

    public class ScreenReceiver : BroadcastReceiver
    {
        public static bool wasScreenOn = true;
        #region implemented abstract members of BroadcastReceiver
        public override void OnReceive (Context context, Intent intent)
        {
            if (intent.Action == "android.intent.action.SCREEN_ON")
            {
                wasScreenOn = true;
            }
            else if (intent.Action == "android.intent.action.SCREEN_OFF")
            {
                wasScreenOn = false;
            }
        }
        #endregion
    }
}
