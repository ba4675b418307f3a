// Part of the XNA 3.1 stand-in (stubs/Xna): GraphicsDeviceManager, GraphicsDeviceInformation, PreparingDeviceSettingsEventArgs.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GraphicsDeviceInformation
    {
        public GraphicsAdapter Adapter { get; set; }
        public DeviceType DeviceType { get; set; }
        public PresentationParameters PresentationParameters { get; set; }
    }

    public class PreparingDeviceSettingsEventArgs : EventArgs
    {
        public PreparingDeviceSettingsEventArgs(GraphicsDeviceInformation graphicsDeviceInformation)
        {
            GraphicsDeviceInformation = graphicsDeviceInformation;
        }

        public GraphicsDeviceInformation GraphicsDeviceInformation { get; }
    }

    // Registered in Game.Services as IGraphicsDeviceService; the game creates the device when it starts.
    public class GraphicsDeviceManager : IGraphicsDeviceService, IDisposable
    {
        public static readonly int DefaultBackBufferWidth = 800;
        public static readonly int DefaultBackBufferHeight = 600;

        readonly Game game;
        GraphicsDevice device;
        IntPtr windowHandle;
        bool disposed;

        public GraphicsDeviceManager(Game game)
        {
            this.game = game ?? throw new ArgumentNullException(nameof(game));
            // Only IGraphicsDeviceService is registered in this stub. XNA's GraphicsDeviceManager
            // also implements IGraphicsDeviceManager and registers itself under that type too.
            if (game.Services.GetService(typeof(IGraphicsDeviceService)) != null)
                throw new ArgumentException("A graphics device manager is already registered with this game.");
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
        }

        public GraphicsDevice GraphicsDevice => device;
        public int PreferredBackBufferWidth { get; set; } = DefaultBackBufferWidth;
        public int PreferredBackBufferHeight { get; set; } = DefaultBackBufferHeight;
        public SurfaceFormat PreferredBackBufferFormat { get; set; } = SurfaceFormat.Color;
        public DepthFormat PreferredDepthStencilFormat { get; set; } = DepthFormat.Depth24Stencil8;
        public bool PreferMultiSampling { get; set; }
        public bool IsFullScreen { get; set; }
        public bool SynchronizeWithVerticalRetrace { get; set; } = true;

        public event EventHandler DeviceCreated;
        public event EventHandler DeviceDisposing;
        public event EventHandler Disposed;
        public event EventHandler<PreparingDeviceSettingsEventArgs> PreparingDeviceSettings;

        // Called by Game when it starts (window handle, or IntPtr.Zero without a window).
        internal void CreateDevice(IntPtr handle)
        {
            if (device != null) return;
            windowHandle = handle;
            GraphicsDeviceInformation info = MakeInformation();
            device = new GraphicsDevice(info.Adapter, info.DeviceType, windowHandle, info.PresentationParameters);
            DeviceCreated?.Invoke(this, EventArgs.Empty);
        }

        GraphicsDeviceInformation MakeInformation()
        {
            // MultiSampleType is always None and SynchronizeWithVerticalRetrace is never read, so
            // PreferMultiSampling and the vsync setting have no effect in this stub. XNA's manager
            // uses both when it builds the presentation parameters.
            var pp = new PresentationParameters
            {
                BackBufferWidth = PreferredBackBufferWidth,
                BackBufferHeight = PreferredBackBufferHeight,
                BackBufferFormat = PreferredBackBufferFormat,
                IsFullScreen = IsFullScreen,
                MultiSampleType = MultiSampleType.None,
                EnableAutoDepthStencil = true,
                AutoDepthStencilFormat = PreferredDepthStencilFormat,
                DeviceWindowHandle = windowHandle,
            };
            var info = new GraphicsDeviceInformation { Adapter = GraphicsAdapter.DefaultAdapter, DeviceType = DeviceType.Hardware, PresentationParameters = pp };
            PreparingDeviceSettings?.Invoke(this, new PreparingDeviceSettingsEventArgs(info));
            return info;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            disposed = true;
            if (disposing)
            {
                if (device != null)
                {
                    DeviceDisposing?.Invoke(this, EventArgs.Empty);
                    device.Dispose();
                    device = null;
                }
                Disposed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
