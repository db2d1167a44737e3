using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace NorroDex
{
	/// <summary>
	/// Shows the native player's Direct3D 9 surface through a D3DImage. It starts hidden: the
	/// media elements show it once the player hands on its first surface.
	/// </summary>
	public class D3DRenderer : Image
	{
		private readonly D3DImage d3dImage = new D3DImage();

		public D3DRenderer()
		{
			this.Source = this.d3dImage;
			this.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Called on the player's thread; the D3DImage is reached on its dispatcher.
		/// </summary>
		public void SetBackBuffer(IntPtr pSurface)
		{
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				this.d3dImage.Lock();
				this.d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, pSurface);
				this.d3dImage.Unlock();
			}));
		}

		/// <summary>
		/// Called on the player's thread for each new frame in the back buffer.
		/// </summary>
		public void InvalidateVideoImage()
		{
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				if (!this.d3dImage.IsFrontBufferAvailable || this.d3dImage.PixelWidth == 0)
				{
					return;
				}
				this.d3dImage.Lock();
				this.d3dImage.AddDirtyRect(new Int32Rect(0, 0, this.d3dImage.PixelWidth, this.d3dImage.PixelHeight));
				this.d3dImage.Unlock();
			}));
		}
	}
}
