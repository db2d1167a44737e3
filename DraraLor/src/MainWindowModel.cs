/*
 * Holds a player window's playback and view state for data binding. Each property setter stores
 * the value and then raises PropertyChanged with that property's name. Setters don't compare the
 * old and new values, so assigning an unchanged value still notifies listeners.
 */
using System;
using System.ComponentModel;

namespace DraraLor
{
	public class MainWindowModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(String info)
        {
			// With no handler attached the event is null, so this check skips raising it.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

        private int totalSec;	//総再生時間
        public int TotalSec
        {
			get { return totalSec; }
			set { 
				totalSec = value;
				this.NotifyPropertyChanged("TotalSec");
			}
		}
		private int currentSec = 0; //現在の再生時間
		public int CurrentSec
		{
			get { return currentSec; }
			set { 
				currentSec = value;
				this.NotifyPropertyChanged("CurrentSec");
			}
		}
		/// <summary>
		/// Starts true, so a new model reports playing, while IsScreen, IsPin and IsMute start
		/// false.
		/// </summary>
		private bool isPlay = true;	//trueが再生中
		public bool IsPlay
		{
			get { return isPlay; }
			set { 
				isPlay = value;
				this.NotifyPropertyChanged("IsPlay");
			}
		}
		private bool isSpeed = true;	//speedモード
		public bool IsSpeed
		{
			get { return isSpeed; }
			set { 
				isSpeed = value;
				this.NotifyPropertyChanged("IsSpeed");
			}
		}
		private bool isScreen;			//全画面
		public bool IsScreen
		{
			get { return isScreen; }
			set { 
				isScreen = value;
				this.NotifyPropertyChanged("IsScreen");
			}
		}
		private bool isPin;				//ピン止め
		public bool IsPin
		{
			get { return isPin; }
			set { 
				isPin = value;
				this.NotifyPropertyChanged("IsPin");
			}
		}
		private bool isMute;				//ミュート
		public bool IsMute
		{
			get { return isMute; }
			set { 
				isMute = value;
				this.NotifyPropertyChanged("IsMute");
			}
		}

		/// <summary>
		/// Starts at 1.0f, and the setter stores any float without clamping it.
		/// </summary>
		private float currentVolume=1.0f;
		public float CurrentVolume{
			get {return currentVolume;}
			set{
				currentVolume=value;
				this.NotifyPropertyChanged("CurrentVolume");
			}
		}
    }
}
