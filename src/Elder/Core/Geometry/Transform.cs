using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Elder.Core.Geometry
{
    /// <summary>
    /// Defines a transformation consisting of position, orientation, and scale.
    /// </summary>
    public struct Transform
    {
        /// <summary>Position component.</summary>
        public Vector3 Position;

        /// <summary>Orientation component.</summary>
        public Quaternion Orientation;

        /// <summary>Scale component.</summary>
        public Vector3 Scale;

        /// <summary>
        /// Constructs a new <see cref="Transform"/> structure from the specified position, orientation, and scale.
        /// </summary>
        /// <param name="position">Position component.</param>
        /// <param name="orientation">Orientation component.</param>
        /// <param name="scale">Scale component.</param>
        public Transform(Vector3 position, Quaternion orientation, Vector3 scale)
        {
            Position = position;
            Orientation = orientation;
            Scale = scale;
        }

        /// <summary>
        /// Converts the <see cref="Transform"/> to a <see cref="Matrix"/>.
        /// </summary>
        /// <param name="transform"><see cref="Transform"/> to convert.</param>
        /// <returns>Resulting <see cref="Matrix"/>.</returns>
        public static implicit operator Matrix(Transform transform)
        {
            // Each part is built into a separate matrix through the ref overloads to avoid copying
            // the struct fields.
            Matrix scale;
            Matrix rotation;
            Matrix translation;

            Matrix.CreateScale(ref transform.Scale, out scale);
            Matrix.CreateFromQuaternion(ref transform.Orientation, out rotation);
            Matrix.CreateTranslation(ref transform.Position, out translation);

            // XNA uses row vectors, so the leftmost factor applies first: scale, then rotate, then
            // translate. Reordering would, for example, scale the translation or rotate around a
            // scaled axis.
            return scale * rotation * translation;
        }

        /// <summary>
        /// Converts a <see cref="Matrix"/> to a <see cref="Transform"/>.
        /// </summary>
        /// <param name="matrix"><see cref="Matrix"/> to convert.</param>
        /// <returns>Resulting <see cref="Transform"/>.</returns>
        public static implicit operator Transform(Matrix matrix)
        {
            Transform resultTransform;

            // Decompose only recovers the parts cleanly when the matrix was built as scale,
            // rotation, translation with no shear; its boolean result is discarded, so a failed
            // decomposition still returns whatever values were written.
            matrix.Decompose(out resultTransform.Scale, out resultTransform.Orientation, out resultTransform.Position);

            return resultTransform;
        }

        /// <summary>
        /// Gets the current value as a <see cref="Matrix"/>.
        /// </summary>
        /// <returns>The current value represented as a <see cref="Matrix"/>.</returns>
        public Matrix Matrix
        {
            get
            {
                Matrix scale;
                Matrix rotation;
                Matrix translation;

                Matrix.CreateScale(ref Scale, out scale);
                Matrix.CreateFromQuaternion(ref Orientation, out rotation);
                Matrix.CreateTranslation(ref Position, out translation);

                // Must stay in the same order as the implicit Matrix conversion so both give the
                // same matrix for one transform.
                return scale * rotation * translation;
            }
        }

        /// <summary>
        /// Gets an identity transform.
        /// </summary>
        public static Transform Identity { get; } = new Transform(Vector3.Zero, Quaternion.Identity, Vector3.One);

        /// <summary>
        /// Reads this type from a provided <see cref="ContentReader"/>.
        /// This is used to deserialize/load the object from XNB content files.
        /// </summary>
        /// <param name="input">The <see cref="ContentReader"/> to read from.</param>
        internal void ReadContent(ContentReader input)
        {
            // Field order must match the order the content writer emitted: position, orientation,
            // then scale. Any change breaks loading of existing content files.
            Position = input.ReadVector3();
            Orientation = input.ReadQuaternion();
            Scale = input.ReadVector3();
        }

        /// <summary>
        /// Creates a <see cref="Transform"/> from the provided position.
        /// </summary>
        /// <param name="position">Position to use.</param>
        /// <returns>Created <see cref="Transform"/>.</returns>
        public static Transform Create(Vector3 position)
        {
            // Missing parts default to no rotation and unit scale, matching Identity apart from
            // the position.
            return Create(position, Quaternion.Identity, Vector3.One);
        }

        /// <summary>
        /// Creates a <see cref="Transform"/> from the provided position and rotation.
        /// </summary>
        /// <param name="position">Position to use.</param>
        /// <param name="rotation">Rotation to use.</param>
        /// <returns>Created <see cref="Transform"/>.</returns>
        public static Transform Create(Vector3 position, Matrix rotation)
        {
            // The rotation matrix should hold pure rotation; any scale or translation in it is not
            // carried into the scale component here.
            return Create(position, Quaternion.CreateFromRotationMatrix(rotation), Vector3.One);
        }

        /// <summary>
        /// Creates a <see cref="Transform"/> from the provided position and orientation.
        /// </summary>
        /// <param name="position">Position to use.</param>
        /// <param name="orientation">Orientation to use.</param>
        /// <returns>Created <see cref="Transform"/>.</returns>
        public static Transform Create(Vector3 position, Quaternion orientation)
        {
            return Create(position, orientation, Vector3.One);
        }

        /// <summary>
        /// Creates a <see cref="Transform"/> from the provided position, orientation, and scale.
        /// </summary>
        /// <param name="position">Position to use.</param>
        /// <param name="rotation">Orientation to use.</param>
        /// <param name="scale">Scale to use.</param>
        /// <returns>Created <see cref="Transform"/>.</returns>
        public static Transform Create(Vector3 position, Matrix rotation, Vector3 scale)
        {
            // Scale comes only from the scale argument, not from the rotation matrix.
            return Create(position, Quaternion.CreateFromRotationMatrix(rotation), scale);
        }

        /// <summary>
        /// Creates a <see cref="Transform"/> from the provided position, orientation, and scale.
        /// </summary>
        /// <param name="position">Position to use.</param>
        /// <param name="orientation">Orientation to use.</param>
        /// <param name="scale">Scale to use.</param>
        /// <returns>Created <see cref="Transform"/>.</returns>
        public static Transform Create(Vector3 position, Quaternion orientation, Vector3 scale)
        {
            // Starting from the default struct leaves Orientation all zero until assigned; every
            // field is set below, so no zero quaternion escapes.
            Transform result = new Transform();
            result.Position = position;
            result.Orientation = orientation;
            result.Scale = scale;

            return result;
        }

        /// <summary>
        /// Returns a string representation of the current <see cref="Transform"/>.
        /// </summary>
        /// <returns>String representation of the current <see cref="Transform"/>.</returns>
        public override string ToString()
        {
            // Uses the current culture, so decimal separators in the output vary by machine; the
            // text is meant for display rather than parsing.
            return string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                "[Position: {0}, Orientation: {1}, Scale: {2}]",
                Position.ToString(),
                Orientation.ToString(),
                Scale.ToString());
        }
    }
}
