using System.Runtime.CompilerServices;
namespace App.Collision
{
    internal partial class Quad
    {
        private int materialIndex;
        private int firstValue;
        private int secondValue;
        private int thirdValue;
        /// <summary>
        /// NoInlining keeps each member as a separate call rather than letting the JIT fold it into
        /// its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Quad(int first, int second, int third, int materialIndex)
        {
            // Both Flush calls run before any field is assigned, so whatever they do sees every
            // value still at its default of zero.
            Flush();
            Flush(this);
            // The material index can only be set here, since no setter for it exists; the other
            // three can change later.
            this.materialIndex = materialIndex;
            firstValue = first;
            secondValue = second;
            thirdValue = third;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetMaterialIndex()
        {
            return this.materialIndex;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetFirstValue()
        {
            return this.firstValue;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetFirstValue(int a)
        {
            this.firstValue = a;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetSecondValue()
        {
            return this.secondValue;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSecondValue(int a)
        {
            this.secondValue = a;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetThirdValue()
        {
            return this.thirdValue;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetThirdValue(int a)
        {
            this.thirdValue = a;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Flush()
        {
            Platform.Bootstrap.SLV0fFIsptsZtjvFft17();
        }
        /// <summary>
        /// A hook; it does nothing.
        /// </summary>
        static partial void Flush(Quad quad);
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsReady()
        {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsStopped()
        {
            return false;
        }
    }
}
