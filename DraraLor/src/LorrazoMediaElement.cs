/*
 * Plays media through a MediaPlayer and shows its video on this D3DRenderer-based element. The
 * player's surface callback puts each surface into the back buffer and, on the dispatcher, raises
 * FirstFrame once per Open and makes the element visible. The frame callback asks for a redraw.
 * StopRender sets a terminate flag that makes both callbacks do nothing and hides the element, and
 * Open clears it again. WndProc has to receive window messages so the player can process them, and
 * the remaining methods forward playback, volume and mute calls to the player.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace DraraLor
{
    using NorroDex;

    /// <summary>
    /// プレーヤー用MediaPlayer（LorrazoMediaElementを提供）
    /// </summary>
    public class LorrazoMediaElement : D3DRenderer
    {
        /// <summary>
        /// Created in the constructor and not reassigned in this class; its three callbacks are
        /// wired once there.
        /// </summary>
        private MediaPlayer mediaPlayer;
        /// <summary>
        /// True until the first surface after Open is shown; Open resets it so that FirstFrame
        /// fires once per opened media.
        /// </summary>
        private bool firstFrame = true;
        /// <summary>
        /// Set by StopRender and cleared by Open; while it is true, surfaces and frames are ignored
        /// and the element is not made visible.
        /// </summary>
        private bool terminate = false;       // 終了識別フラグ

        /// <summary>
        /// LorrazoMediaElement
        /// </summary>
        public LorrazoMediaElement()
            : base()
        {
            this.mediaPlayer = new MediaPlayer();
            this.mediaPlayer.NewAllocatorSurface += new MediaPlayer.NewAllocatorSurfaceHandler(this.mediaPlayer_NewAllocatorSurface);
            this.mediaPlayer.NewAllocatorFrame += new MediaPlayer.NewAllocatorFrameHandler(this.mediaPlayer_NewAllocatorFrame);
            this.mediaPlayer.EndOfStream += new MediaPlayer.EndOfStreamHandler(this.mediaPlayer_EndOfStream);
        }

        /// <summary>
        /// 開く
        /// </summary>
        public bool Open(IntPtr hwnd, string url, int lastPos)
        {
            // Both flags are reset before opening so a new stream can raise FirstFrame and become
            // visible again after an earlier StopRender.
            this.firstFrame = true;
            terminate = false;

            this.mediaPlayer.Open(hwnd, url , lastPos );


            // Returns true in every case.
            return true;
        }

        /// <summary>
        /// トータル秒数を取得
        /// </summary>
        public int GetTotalSec()
        {
            return mediaPlayer.GetTotalSec();
        }

        /// <summary>
        /// 長さを取得（秒）
        /// </summary>
        public int GetDuration()
        {
            return mediaPlayer.GetDuration();
        }

        /// <summary>
        /// 再生位置を取得（秒）
        /// </summary>
        public int GetTime()
        {
            return this.mediaPlayer.GetTime();
        }

        /// <summary>
        /// 再生を開始する
        /// </summary>
        public void Play()
        {
            this.mediaPlayer.Play();
        }

        /// <summary>
        /// 一時停止
        /// </summary>
        public void Pause()
        {
            this.mediaPlayer.Pause();
        }

        /// <summary>
        /// シーク
        /// </summary>
        public void Seek(int sec)                
        {
            this.mediaPlayer.Seek(sec);
        }

        /// <summary>
        /// 倍速再生を行う
        /// </summary>
        public void SetRate(int rate)
        {
            // The integer rate is passed to the player unchanged.
            this.mediaPlayer.SetRate(rate);
        }

        /// <summary>
        /// 1フレーム目のイベント
        /// </summary>
        public event EventHandler FirstFrame;

        /// <summary>
        /// 新しいSurfaceが受信できた
        /// </summary>
        private void mediaPlayer_NewAllocatorSurface(IntPtr pSurface)
        {
            if (!this.terminate)
            {
                // The back buffer is set on the player's thread, before the queued dispatcher work
                // runs.
                this.SetBackBuffer(pSurface);

                // Surfaces arrive on the player's thread, so Visibility is read on the dispatcher;
                // the show happens only while the element is not visible.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (this.Visibility != Visibility.Visible)
                    {
                        // Because Open resets firstFrame, media opened after a StopRender raises
                        // FirstFrame again on its first shown surface.
                        if (this.firstFrame)
                        {
                            this.firstFrame = false;
                            if (this.FirstFrame != null)
                            {
                                this.FirstFrame(this, EventArgs.Empty);
                            }
                        }

                        // Checked again because StopRender may run between queuing this work and
                        // running it; without this check a stopped element could reappear.
                        if (!terminate)
                        {
                            this.Visibility = Visibility.Visible;
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// 新しいFrameが受信できた
        /// </summary>
        private void mediaPlayer_NewAllocatorFrame()
        {
            // Each new frame requests a redraw of the video image unless rendering has been
            // stopped.
            if (!this.terminate)
            {
                this.InvalidateVideoImage();
            }
        }



        /// <summary>
        /// [EVENT] EndOfStreamイベント
        /// </summary>
        public event EventHandler EndOfStream;

        private void mediaPlayer_EndOfStream()
        {
            // Raised directly in the player's callback, not through the dispatcher, so handlers
            // run on the thread that callback uses.
            if (this.EndOfStream != null)
            {
                this.EndOfStream(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// WndProc
        /// </summary>
        public IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The signature matches HwndSourceHook, so it can be registered on an HwndSource;
            // handled becomes true only when the player consumes the message, and zero is returned
            // in every case.
            if (this.mediaPlayer != null && this.mediaPlayer.WndProc(msg, wParam, lParam) == true)
            {
                handled = true;
            }
            return IntPtr.Zero;
        }

        # region Videoの停止(送信中断)
        /// <summary>
        /// ビデオ送信中断
        /// </summary>
        public void StopRender()
        {
            // Only rendering is stopped here: the player is not paused or closed, but its later
            // surfaces and frames are ignored.
            terminate = true;
            this.Visibility = System.Windows.Visibility.Hidden;
        }
        # endregion

        /// <summary>
        /// Shutdown
        /// </summary>
        public void Shutdown(IntPtr hwnd)
        {
            // The terminate flag is left as it is; only the window handle is passed to the player.
            this.mediaPlayer.Shutdown(hwnd);
        }

        /// <summary>
        /// ボリュームを設定する
        /// </summary>
        public void SetVolume(float volume)
        {
            // Volume and mute calls check for a missing player; the other forwarding methods call
            // it directly.
            if (this.mediaPlayer == null)
            {
                return;
            }
            this.mediaPlayer.SetVolume(volume);
        }

        /// <summary>
        /// ボリュームを取得する
        /// </summary>
        public float GetVolume()
        {
            if (this.mediaPlayer == null)
            {
                // Default when no player exists; GetMute likewise falls back to false.
                return 1;
            }
            return this.mediaPlayer.GetVolume();
        }

        /// <summary>
        /// ミュートを設定する
        /// </summary>
        public void SetMute(bool mute)
        {
            if (this.mediaPlayer == null)
            {
                return;
            }
            this.mediaPlayer.SetMute(mute);
        }

        /// <summary>
        /// ミュートを取得する
        /// </summary>
        public bool GetMute()
        {
            if (this.mediaPlayer == null)
            {
                return false;
            }
            return this.mediaPlayer.GetMute();
        }
    }
}
