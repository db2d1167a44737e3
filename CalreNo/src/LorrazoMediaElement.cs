/*
 * Shows video from a MediaPlayer inside this element and passes playback, audio and remote-live
 * commands on to that player. The constructor subscribes to the player's surface, frame and
 * end-of-stream callbacks. Open resets the per-session flags before opening a URL. Each new
 * surface becomes the back buffer. In a warm-up phase, the code times the gaps between frames to
 * decide when to raise the first-frame events and make the element visible. The terminate flag,
 * set by StopRender and toggled by PauseRender, makes both callbacks ignore incoming media.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;

namespace CalreNo
{
    using NorroDex;
    using System.Diagnostics;

    public class LorrazoMediaElement : D3DRenderer
    {
        MediaPlayer mediaPlayer = null;

        /// <summary>
        /// One-shot flags, re-armed by Open, so FirstFrame1 and FirstFrame2 each fire at most once
        /// per opened URL.
        /// </summary>
        bool firstFrame1;
        bool firstFrame2;
        /// <summary>
        /// While true, surface and frame callbacks do nothing; it stays set until Open clears it or
        /// PauseRender toggles it.
        /// </summary>
        bool terminate;
        /// <summary>
        /// True during the warm-up phase after Open, when frame gaps are timed; cleared once
        /// FirstFrame2 is scheduled, after which frames only invalidate the image.
        /// </summary>
        bool startFrame;
        /// <summary>
        /// Counts consecutive frame gaps longer than 20 ms; a gap of 20 ms or less resets it to
        /// zero.
        /// </summary>
        int ok_count;
        /// <summary>
        /// Measures the time between one frame callback and the next; null before the first frame
        /// and after warm-up ends.
        /// </summary>
        Stopwatch sw;

        public LorrazoMediaElement()
            : base()
        {
            mediaPlayer = new MediaPlayer();

            mediaPlayer.NewAllocatorSurface += MediaPlayer_NewAllocatorSurface;
            mediaPlayer.NewAllocatorFrame += MediaPlayer_NewAllocatorFrame;
            mediaPlayer.EndOfStream += MediaPlayer_EndOfStream;
        }

        public bool Open(IntPtr hwnd, string url)
        {
            MediaPlayer.DbgPrint("Enter LorrazoMediaElement::Open");

            // Open's reset and the player call are skipped when there is no player, and false
            // tells the caller nothing was opened.
            if (null == mediaPlayer)
                return false;

            firstFrame1 = true;
            firstFrame2 = true;
            terminate = false;
            startFrame = true;
            ok_count = 0;

            sw = null;

            mediaPlayer.Open(hwnd, url);

            MediaPlayer.DbgPrint("Exit LorrazoMediaElement::Open");

            return true;
        }

        public event EventHandler FirstFrame1;
        public event EventHandler FirstFrame2;
        public event EventHandler FirstFrame3;

        private void MediaPlayer_NewAllocatorSurface(IntPtr pSurface)
        {
            if (!terminate)
            {
                SetBackBuffer(pSurface);
                // Surface callbacks arrive off the UI thread, so the visibility check and event
                // raising are marshalled through the Dispatcher; firstFrame1 is read and cleared
                // there so FirstFrame1 fires at most once per Open.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (this.Visibility != Visibility.Visible && firstFrame1)
                    {
                        firstFrame1 = false;
                        if (FirstFrame1 != null)
                            FirstFrame1(this, EventArgs.Empty);
                    }
                }));
            }
        }

        private void MediaPlayer_NewAllocatorFrame()
        {
            if (!terminate)
            {
                // Warm-up trace: the first frame invalidates and starts sw. If the next gaps are
                // 33, 33 and 33 ms, ok_count becomes 1, 2, 3. The first two raise FirstFrame3, and
                // the third schedules FirstFrame2 and ends warm-up. A 15 ms gap in between raises
                // FirstFrame3 and sets ok_count back to 0. In this branch, InvalidateVideoImage is
                // called only for the first frame.
                if (startFrame)
                {
                    if (sw != null)
                    {
                        sw.Stop();

                        // The stopwatch was stopped just above, so ElapsedMilliseconds is exactly
                        // the gap since the previous frame callback.
                        if (20 < sw.ElapsedMilliseconds)
                        {
                            ok_count++;
                            if (2 < ok_count)
                            {
                                this.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    if (firstFrame2)
                                    {
                                        firstFrame2 = false;
                                        if (FirstFrame2 != null)
                                            FirstFrame2(this, EventArgs.Empty);
                                        // terminate is checked again on the UI thread, because
                                        // StopRender may have run between scheduling and execution
                                        // and would otherwise be overridden by Visible.
                                        if (!terminate)
                                        {
                                            this.Visibility = System.Windows.Visibility.Visible;
                                        }
                                    }
                                }));
                                startFrame = false;
                                // Clearing sw together with startFrame means a later Open begins
                                // warm-up from the first-frame path again.
                                sw = null;
                            }
                            else
                            {
                                this.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    if (FirstFrame3 != null)
                                        FirstFrame3(this, EventArgs.Empty);
                                    if (!terminate)
                                    {
                                        this.Visibility = System.Windows.Visibility.Visible;
                                    }
                                }));
                                sw = Stopwatch.StartNew();
                            }
                        }
                        else
                        {
                            this.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                if (FirstFrame3 != null)
                                    FirstFrame3(this, EventArgs.Empty);
                                if (!terminate)
                                {
                                    this.Visibility = System.Windows.Visibility.Visible;
                                }
                            }));
                            ok_count = 0;
                            sw = Stopwatch.StartNew();
                        }
                    }
                    else
                    {
                        InvalidateVideoImage();
                        sw = Stopwatch.StartNew();
                    }
                }
                else
                {
                    InvalidateVideoImage();
                }
            }
        }

        public event EventHandler EndOfStream;

        /// <summary>
        /// Raised on the thread that invokes the player callback, and not marshalled through the
        /// Dispatcher like the frame events.
        /// </summary>
        private void MediaPlayer_EndOfStream()
        {
            if (EndOfStream != null)
                EndOfStream(this, EventArgs.Empty);
        }

        /// <summary>
        /// The signature matches HwndSourceHook, so it can be added to an HwndSource. It always
        /// returns zero and sets handled only when the player reports that it consumed the message.
        /// </summary>
        public IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam,
                                ref bool handled)
        {
            if ((null != mediaPlayer) && mediaPlayer.WndProc(msg, wParam, lParam))
            {
                handled = true;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Sets terminate before hiding, so frame callbacks already queued stop updating the back
        /// buffer and cannot make the element visible again.
        /// </summary>
        public void StopRender()
        {
            terminate = true;
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        public void PauseRender()
        {
            // Toggles terminate, so calling it twice resumes frame handling. If it is called after
            // StopRender, it re-enables frames without making the element visible.
            terminate = terminate == false;
        }

        public void Shutdown(IntPtr hwnd)
        {
            if (null == mediaPlayer)
                return;

            mediaPlayer.Shutdown(hwnd);
        }

        public void StartRemoteLive(string ip, int port, int tuner_id)
        {
            if (null == mediaPlayer)
                return;

            mediaPlayer.StartRemoteLive(ip, port, tuner_id);
        }

        public void StopRemoteLive()
        {
            if (null == mediaPlayer)
                return;

            mediaPlayer.StopRemoteLive();
        }

        public void SetVolume(float volume)
        {
            if (null == mediaPlayer)
                return;

            mediaPlayer.SetVolume(volume);
        }

        public float GetVolume()
        {
            // Without a player, the getters report full volume and unmuted, and the setters are
            // ignored.
            if (null == mediaPlayer)
                return (1.0f);

            return (mediaPlayer.GetVolume());
        }

        public void SetMute(bool mute)
        {
            if (null == mediaPlayer)
                return;

            mediaPlayer.SetMute(mute);
        }

        public bool GetMute()
        {
            if (null == mediaPlayer)
                return (false);

            return (mediaPlayer.GetMute());
        }
    }
}
