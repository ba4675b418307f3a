using Elder.Core.Entities;
using Elder.Core.SceneGraph;
using Microsoft.Xna.Framework;

namespace o
{
    /// <summary>
    /// The editor's preview node: it carries the one model being previewed, which (while its flag
    /// is set) turns to the camera's facing quadrant.
    /// </summary>
    public class EntityHandle : SceneNode
    {
        private ModelEntity modelEntity;
        private bool turnsWithCamera;

        /// <summary>
        /// Sets whether the previewed model turns with the camera's facing quadrant.
        /// </summary>
        public void SetTurnsWithCamera(bool turns)
        {
            this.turnsWithCamera = turns;
        }

        /// <summary>
        /// Replaces the previewed model; null removes it.
        /// </summary>
        public void AddModelEntity(ModelEntity entity)
        {
            if (this.modelEntity != null)
            {
                this.RemoveEntity(this.modelEntity);
            }
            this.modelEntity = entity;
            if (entity != null)
            {
                entity.Local = Matrix.Identity;
                this.AddEntity(entity);
            }
        }

        public bool IsModelEntityActive()
        {
            return this.modelEntity != null;
        }

        /// <summary>
        /// The node that holds the previewed model.
        /// </summary>
        public EntityHandle GetEntityNode()
        {
            return this;
        }

        /// <summary>
        /// Turns the previewed model by a quarter turn per quadrant (0 to 3) when its flag is set.
        /// </summary>
        public void TurnToQuadrant(int quadrant)
        {
            if (this.modelEntity != null && this.turnsWithCamera)
            {
                this.modelEntity.Local = Matrix.CreateFromQuaternion(Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.ToRadians(quadrant * 90f)));
            }
        }
    }
}
