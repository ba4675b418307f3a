// Part of the XNA 3.1 stand-in (stubs/Xna): IGameComponent, IUpdateable, GameComponent.
using System;

namespace Microsoft.Xna.Framework
{
    public interface IGameComponent
    {
        void Initialize();
    }

    public interface IUpdateable
    {
        bool Enabled { get; }
        int UpdateOrder { get; }
        event EventHandler EnabledChanged;
        event EventHandler UpdateOrderChanged;
        void Update(GameTime gameTime);
    }

    public class GameComponent : IGameComponent, IUpdateable, IDisposable
    {
        bool enabled = true;
        int updateOrder;

        public GameComponent(Game game)
        {
            Game = game;
        }

        public Game Game { get; }

        public bool Enabled
        {
            get => enabled;
            set { if (enabled != value) { enabled = value; OnEnabledChanged(this, EventArgs.Empty); } }
        }

        public int UpdateOrder
        {
            get => updateOrder;
            set { if (updateOrder != value) { updateOrder = value; OnUpdateOrderChanged(this, EventArgs.Empty); } }
        }

        public event EventHandler EnabledChanged;
        public event EventHandler UpdateOrderChanged;
        public event EventHandler Disposed;

        public virtual void Initialize() { }

        public virtual void Update(GameTime gameTime) { }

        protected virtual void OnEnabledChanged(object sender, EventArgs args) => EnabledChanged?.Invoke(sender, args);

        protected virtual void OnUpdateOrderChanged(object sender, EventArgs args) => UpdateOrderChanged?.Invoke(sender, args);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Game?.Components.Remove(this);
                Disposed?.Invoke(this, EventArgs.Empty);
            }
        }

        ~GameComponent()
        {
            Dispose(false);
        }
    }
}
