/*
 * Holds three integer values and a material index. Construction runs two static calls before any
 * field is stored. After that, the material index stays fixed, while the three values can be read
 * and replaced through paired getters and setters. Both status queries return constants.
 */
namespace App.Collision
{
    internal partial class Quad
    {
        private int materialIndex;
        private int firstValue;
        private int secondValue;
        private int thirdValue;
        public Quad(int first, int second, int third, int materialIndex)
        {
            Flush();
            // Passes the new instance to the hook while all four fields still hold their default
            // of 0.
            Flush(this);
            // The material index can only be set here, since no setter for it exists; the other
            // three can change later.
            this.materialIndex = materialIndex;
            firstValue = first;
            secondValue = second;
            thirdValue = third;
        }
        public int GetMaterialIndex()
        {
            return this.materialIndex;
        }
        public int GetFirstValue()
        {
            return this.firstValue;
        }
        public void SetFirstValue(int a)
        {
            this.firstValue = a;
        }
        public int GetSecondValue()
        {
            return this.secondValue;
        }
        public void SetSecondValue(int a)
        {
            this.secondValue = a;
        }
        public int GetThirdValue()
        {
            return this.thirdValue;
        }
        public void SetThirdValue(int a)
        {
            this.thirdValue = a;
        }
        internal static void Flush()
        {
            Platform.Bootstrap.SLV0fFIsptsZtjvFft17();
        }
        /// <summary>
        /// A hook; it does nothing.
        /// </summary>
        static partial void Flush(Quad quad);
        /// <summary>
        /// Returns true on every call, independent of any Quad instance.
        /// </summary>
        internal static bool IsReady()
        {
            return true;
        }
        /// <summary>
        /// Constant false, the counterpart to IsReady's constant true.
        /// </summary>
        internal static bool IsStopped()
        {
            return false;
        }
    }
}
