// Part of the XNA 3.1 stand-in (stubs/Xna): GameComponentCollection and its event arguments.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework
{
    public sealed class GameComponentCollectionEventArgs : EventArgs
    {
        public GameComponentCollectionEventArgs(IGameComponent gameComponent) { GameComponent = gameComponent; }
        public IGameComponent GameComponent { get; }
    }

    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
        public event EventHandler<GameComponentCollectionEventArgs> ComponentAdded;
        public event EventHandler<GameComponentCollectionEventArgs> ComponentRemoved;

        protected override void InsertItem(int index, IGameComponent item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            if (IndexOf(item) != -1) throw new ArgumentException("The component is already in the collection.");
            base.InsertItem(index, item);
            ComponentAdded?.Invoke(this, new GameComponentCollectionEventArgs(item));
        }

        protected override void RemoveItem(int index)
        {
            IGameComponent item = this[index];
            base.RemoveItem(index);
            ComponentRemoved?.Invoke(this, new GameComponentCollectionEventArgs(item));
        }

        protected override void SetItem(int index, IGameComponent item)
        {
            throw new NotSupportedException("Components cannot be replaced in place.");
        }

        protected override void ClearItems()
        {
            while (Count > 0) RemoveItem(Count - 1);
        }
    }
}
