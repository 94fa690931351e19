/*
 * Records in a static flag whether the last screen broadcast received was screen-on or screen-off.
 */
using System;
using Android.Content;

namespace com.fenrevio.android.objects
{

    public class ScreenReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Starts true before any broadcast arrives; actions other than screen on/off leave it
        /// unchanged.
        /// </summary>
        public static bool wasScreenOn = true;
        #region implemented abstract members of BroadcastReceiver
        public override void OnReceive (Context context, Intent intent)
        {
            if (intent.Action == Intent.ActionScreenOn)
            {
                wasScreenOn = true;
            }
            else if (intent.Action == Intent.ActionScreenOff)
            {
                wasScreenOn = false;
            }
        }
        #endregion
    }
}
