using Elder.Core.SceneGraph;
using Microsoft.Xna.Framework;

namespace Elder.Core.Entities
{
    /// <summary>
    /// The eye the scene is drawn from. A Free camera looks along its own rotation from its
    /// position; an Orbit camera circles its target at the zoom distance; a Chase camera follows
    /// behind its target; an Obsessed camera stays where it is and keeps looking at its target.
    /// </summary>
    public class CameraEntity : EntityBase
    {
        private Vector3 position;
        private float yaw;
        private float pitch;
        private float roll;
        private float zoom = 10f;
        private float fieldOfView = MathHelper.PiOver4;
        private float nearPlane = 0.1f;
        private float farPlane = 1000f;

        /// <summary>
        /// Gets or sets how the camera moves (Free by default).
        /// </summary>
        public CameraType Type { get; set; } = CameraType.Free;

        /// <summary>
        /// Gets or sets the distance to the target of an Orbit or Chase camera.
        /// </summary>
        public float Zoom
        {
            get { return zoom; }
            set { zoom = value; }
        }

        /// <summary>
        /// Gets or sets the node the camera is aimed at.
        /// </summary>
        public SceneNode TargetNode { get; set; }

        /// <summary>
        /// Gets or sets the offset from the target node's position to the point looked at.
        /// </summary>
        public Vector3 TargetOffset { get; set; }

        /// <summary>
        /// Gets the point the camera is aimed at.
        /// </summary>
        public Vector3 Target
        {
            get { return TargetNode.WorldPosition + TargetOffset; }
        }

        /// <summary>
        /// Gets the camera's own rotation (yaw, pitch, roll).
        /// </summary>
        public Quaternion Orientation
        {
            get { return Quaternion.CreateFromYawPitchRoll(MathHelper.ToRadians(yaw), MathHelper.ToRadians(pitch), MathHelper.ToRadians(roll)); }
        }

        /// <summary>
        /// Gets or sets the eye position; Orbit and Chase cameras compute it from their target.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                switch (Type)
                {
                    case CameraType.Orbit:
                        return Target - Vector3.Transform(Vector3.Forward, Orientation) * zoom;
                    case CameraType.Chase:
                        return Target - ChaseDirection() * zoom;
                    default:
                        return position;
                }
            }
            set { position = value; }
        }

        /// <summary>
        /// Gets the direction the camera looks along.
        /// </summary>
        public Vector3 Direction
        {
            get
            {
                switch (Type)
                {
                    case CameraType.Chase:
                        return ChaseDirection();
                    case CameraType.Obsessed:
                        return Vector3.Normalize(Target - position);
                    default:
                        return Vector3.Transform(Vector3.Forward, Orientation);
                }
            }
        }

        /// <summary>
        /// Gets the camera's right-hand direction.
        /// </summary>
        public Vector3 Right
        {
            get { return Vector3.Normalize(Vector3.Cross(Direction, Up)); }
        }

        /// <summary>
        /// Gets the camera's up direction: rolled with a Free or Orbit camera, world up otherwise.
        /// </summary>
        public Vector3 Up
        {
            get
            {
                if (Type == CameraType.Free || Type == CameraType.Orbit)
                    return Vector3.Transform(Vector3.Up, Orientation);
                return Vector3.Up;
            }
        }

        public Matrix View
        {
            get
            {
                Vector3 eye = Position;
                return Matrix.CreateLookAt(eye, eye + Direction, Up);
            }
        }

        /// <summary>
        /// Gets the perspective projection for the viewport's aspect ratio.
        /// </summary>
        public Matrix Projection
        {
            get
            {
                float aspect = GameManager.Instance.RenderContext.Viewport.Width / (float)GameManager.Instance.RenderContext.Viewport.Height;
                return Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspect, nearPlane, farPlane);
            }
        }

        public BoundingFrustum Frustum
        {
            get { return new BoundingFrustum(View * Projection); }
        }

        /// <summary>
        /// Turns the camera by the given angles, in degrees.
        /// </summary>
        public void Rotate(float yaw, float pitch, float roll)
        {
            this.yaw += yaw;
            this.pitch += pitch;
            this.roll += roll;
        }

        /// <summary>
        /// The target's forward direction turned by the camera's own rotation.
        /// </summary>
        private Vector3 ChaseDirection()
        {
            return Vector3.Transform(Vector3.Forward, TargetNode.WorldOrientation * Orientation);
        }
    }
}
