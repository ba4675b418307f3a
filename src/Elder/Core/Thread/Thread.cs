namespace Elder.Core.Thread
{
    /// <summary>
    /// A background worker that runs one callback; IsKilled is true once the callback returned,
    /// threw or was aborted.
    /// </summary>
    public class Thread
    {
        private readonly System.Threading.Thread thread;
        private readonly ExecuteCallback callback;
        private volatile bool isKilled;

        public Thread(ExecuteCallback callback)
        {
            this.callback = callback;
            thread = new System.Threading.Thread(Run);
            thread.IsBackground = true;
        }

        public bool IsKilled
        {
            get { return isKilled; }
        }

        public void Start()
        {
            thread.Start();
        }

        public void Abort()
        {
            isKilled = true;
            if (thread.IsAlive)
                thread.Abort();
        }

        private void Run()
        {
            try
            {
                callback();
            }
            finally
            {
                isKilled = true;
            }
        }
    }
}
