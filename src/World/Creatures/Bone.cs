/*
 * Models one segment of a creature's skeleton as a node in a parent/child tree. Each bone gets a
 * prism shape and a rotation, and it places its pivot, centre of mass and far end from its
 * parent's attachment point. A weight force is stored at the centre of mass.
 * InitialiseBoneStructure has to run on a parent before its children, because a child reads the
 * parent's ChildAttachmentPoint and skeletalLocation. InitialiseForces recurses into the children
 * first, so each child's resultant is already in the parent's Forces before the parent sums them.
 * Draw renders the bone, a copy mirrored in X, its force arrows and a torque arrow, then recurses;
 * InitialiseModels must be called before any Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace SpeciesALRE.World.Creatures
{
    //  Bone instances are compounded by a creature to make a creature.
    //  Bone instances will store properties which are relevant to all
    //  organisms, such as mass, dimensions, position and stuff.
    //
    //  Creatures will be compounded into a tree, starting at the torso.
    public class Bone
    {
        /// <summary>
        /// Mass is this constant times the prism volume, so a volume of 10 gives a mass of 9.196.
        /// </summary>
        public const float DENSITY = 0.9196f;
        /// <summary>
        /// Shared by every bone and dereferenced without a check in Draw, so InitialiseModels has
        /// to set them first.
        /// </summary>
        public static Model forceArrow,
            torqueArrow;

        public bool torsoFulcrum = false;

        /// <summary>
        /// Set in InitialiseBoneStructure to the bone's far end, lowered by collisionDistance.
        /// </summary>
        private Vector3 collisionPoint;
        /// <summary>
        /// Used twice: once to lower the collision point, and again as the tolerance in
        /// TouchesGround.
        /// </summary>
        public float collisionDistance = 1f;
        /// <summary>
        /// Position of this bone's pivot in creature space, summed from the pivots along the parent
        /// chain; it is zero for the root.
        /// </summary>
        public Vector3 skeletalLocation;

        //  Forces that are expressed on this bone:
        //  Forces are a struct with a magnitude and location
        //  All forces acting on a specific bone are stored here.
        //  To get the apparent force on the body, the centroid force equivalent.
        public float torqueForce,
            compressiveForce,
            compressiveStress;

        /// <summary>
        /// Resultant of Forces, computed by InitialiseForces and then appended to the parent's
        /// Forces.
        /// </summary>
        public Force apparentForce;

        public float relativeReactionWeight = 0f;
        public Vector3 debugColour = Vector3.One;

        public string Name = "";

        #region Creature Hierarchical structure

        /// <summary>
        /// Null for the root. AddChildBone and ChangeParentBone keep it paired with the parent's
        /// children list.
        /// </summary>
        private Bone parent;
        private List<Bone> children;

        #endregion

        //  Most initialisations take place in the InitialiseBoneStructure() method.

        #region Generated member properties

        public float PropulsionFactor
        {
            get { return propulsionFactor; }
            private set { propulsionFactor = value; }
        }

        public float Mass
        {
            get { return mass; }
            private set { mass = value; }
        }

        private float propulsionFactor;
        private float mass;

        #endregion

        #region Forces

        /// <summary>
        /// After initialisation the weight is the first entry. Each InitialiseForces pass appends
        /// the children's resultants, so the list keeps growing unless InitialiseBoneStructure or
        /// Reset clears it between passes.
        /// </summary>
        public List<Force> Forces { get; private set; }

        #endregion

        public Prism Shape { get; private set; }

        #region Matrices

        public Matrix Rotation { get; private set; }
        /// <summary>
        /// Walks up to the root. With XNA's row-vector convention the local rotation applies first,
        /// then each ancestor's rotation in turn. The cost grows with tree depth.
        /// </summary>
        public Matrix AbsoluteRotation
        {
            get
            {
                if (parent != null)
                    return Rotation * parent.AbsoluteRotation;
                return Rotation;
            }
        }

        #endregion

        #region Vectors

        /// <summary>
        /// Location relative to parent pivot
        /// </summary>
        public Vector3 Pivot { get; private set; }
        /// <summary>
        /// Relative to own pivot
        /// </summary>
        public Vector3 ChildAttachmentPoint { get; private set; }
        /// <summary>
        /// Relative to the bone's own pivot, halfway along Rotation.Forward; it is zero for the
        /// root.
        /// </summary>
        public Vector3 CentreOfMass { get; private set; }

        #endregion

        public Vector3 CollisionPoint
        {
            get { return collisionPoint; }
        }

        /// <summary>
        /// Example: with groundHeight 5 and collisionDistance 1, this is true once CollisionPoint.Y
        /// is at or below -4.
        /// </summary>
        public bool TouchesGround(float groundHeight)
        {
            return CollisionPoint.Y <= -groundHeight + collisionDistance;
        }

        public bool groundContact = false;

        public static void InitialiseModels(Model forceArrowP,Model torqueArrowP)
        {
            forceArrow = forceArrowP;
            torqueArrow = torqueArrowP;
        }

        #region Constructors

        /// <summary>
        /// Only allocates the lists and an empty shape; mass, positions and the weight force stay
        /// unset until InitialiseBoneStructure runs.
        /// </summary>
        public Bone(string name, float propulsionFactor)
        {
            this.Name = name;
            this.children = new List<Bone>();
            this.Forces = new List<Force>();
            this.Shape = new Prism();
            PropulsionFactor = propulsionFactor;

        }

        #endregion

        /// <summary>
        /// Default Bone Structure
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="length"></param>
        /// <param name="crossSection"></param>
        /// <param name="material"></param>
        /// <param name="pitch"></param>
        /// <param name="yaw"></param>
        public void InitialiseBoneStructure(Bone parent, float length, Shape2D crossSection, BodyCovering material, float pitch, float yaw)
        {
            InitialiseBoneStructure(parent, length, crossSection, material, pitch, yaw, Vector3.Zero);
        }

        public void InitialiseBoneStructure(Bone parent, Vector3 vector, Shape2D crossSection, BodyCovering material)
        {
            InitialiseBoneStructure(parent, vector, crossSection, material, Vector3.Zero);
        }

        public void InitialiseBoneStructure(Bone parent, float length, Shape2D crossSection, BodyCovering material, Matrix rotation)
        {
            InitialiseBoneStructure(parent, length, crossSection, material, rotation, Vector3.Zero);
        }

        /// <summary>
        /// Takes the direction from the normalised vector and the length from its magnitude.
        /// CreateWorld makes Rotation.Forward equal to that direction.
        /// </summary>
        public void InitialiseBoneStructure(Bone parent, Vector3 vector, Shape2D crossSection, BodyCovering material, Vector3 pivotOffset)
        {
            Vector3 xzY = vector;
            xzY.Normalize();
            Matrix rotation = Matrix.CreateWorld(Vector3.Zero, xzY, Vector3.Up);

            InitialiseBoneStructure(parent, vector.Length(), crossSection, material, rotation, pivotOffset);
        }

        public void InitialiseBoneStructure(Bone parent, float length, Shape2D crossSection, BodyCovering material, float pitch, float yaw, Vector3 pivotOffset)
        {
            // With row vectors, the pitch about X applies before the yaw about Y.
            Matrix rotation = Matrix.CreateRotationX(pitch) * Matrix.CreateRotationY(yaw);

            InitialiseBoneStructure(parent, length, crossSection, material, rotation, pivotOffset);
        }

        public void InitialiseBoneStructure(Bone parent, float length, Shape2D crossSection, BodyCovering material, Matrix rotation, Vector3 pivotOffset)
        {
            // Children are added back as each child initialises against this bone, so
            // re-initialising a parent after its children leaves them out of this list.
            children.Clear();

            // ChangeParentBone detaches the bone from any previous parent first, so repeating the
            // call with the same parent does not add a duplicate.
            if (parent != null)
                ChangeParentBone(parent);

            Shape.Initialise(crossSection, length);

            Rotation = rotation;

            // The root sits at the origin, with pivot, centre of mass and attachment point all
            // zero.
            if (parent == null)
            {
                CentreOfMass = Vector3.Zero;
                Pivot = Vector3.Zero;

                ChildAttachmentPoint = Vector3.Zero;
                skeletalLocation = Pivot;
            }
            else
            {
                // These positions use only this bone's own Rotation, not AbsoluteRotation.
                // Example: length 4 with Forward (0,0,-1) gives CentreOfMass (0,0,-2), and the
                // ChildAttachmentPoint below becomes (0,0,-4) if Shape.Length is 4.
                CentreOfMass = length / 2f * Rotation.Forward;
                Pivot = (parent.ChildAttachmentPoint) + pivotOffset;

                ChildAttachmentPoint = (Rotation.Forward) * Shape.Length;
                // Example: parent skeletalLocation (0,2,0) plus Pivot (0,0,-4) gives (0,2,-4).
                skeletalLocation = Pivot + parent.skeletalLocation;
            }

            collisionPoint = skeletalLocation + ChildAttachmentPoint + Vector3.Down * collisionDistance;

            // Computed after Shape.Initialise, because it reads the new Volume.
            Mass = DENSITY * (Shape.Volume);

            Forces.Clear();
            // The list is cleared first so the weight, Mass times Down at the centre of mass, is
            // the only force until InitialiseForces runs.
            Forces.Add(new Force(Mass * Vector3.Down, CentreOfMass));
        }

        /// <summary>
        /// Clears the weight force as well. InitialiseBoneStructure is therefore needed again
        /// before the next InitialiseForces; rotation, shape, mass and children are left untouched.
        /// </summary>
        public void Reset()
        {
            CentreOfMass = Vector3.Zero;
            Pivot = Vector3.Zero;
            ChildAttachmentPoint = Vector3.Zero;
            skeletalLocation = Pivot;

            groundContact = false;

            torqueForce = 0;
            compressiveForce = 0;
            Forces.Clear();
            apparentForce.location = Vector3.Zero;
            apparentForce.magnitude = Vector3.Zero;
        }

        /// <summary>
        /// Recursing first lets every child push its apparentForce into this bone's Forces before
        /// the loop below reads them.
        /// </summary>
        public void InitialiseForces()
        {
            foreach (Bone child in children)
            {
                child.InitialiseForces();
            }
            torqueForce = 0;
            compressiveForce = 0;
            foreach (Force force in Forces)
            {
                // Zero vectors are replaced by Forward before normalising, which keeps the
                // direction vectors free of NaN.
                Vector3 locationDirection = force.location;
                if (force.location != Vector3.Zero)
                    locationDirection.Normalize();
                else locationDirection = Vector3.Forward;
                Vector3 forceDirection = force.magnitude;
                if (force.magnitude != Vector3.Zero)
                    forceDirection.Normalize();
                else forceDirection = Vector3.Forward;
                // Flips any direction whose components sum to more than zero; (0,1,0) becomes
                // (0,-1,0), while the weight's (0,-1,0) stays as it is.
                if (Vector3.Dot(forceDirection, Vector3.One) > 0)
                    forceDirection = Vector3.Negate(forceDirection);
                // This is the part of the force along the direction from the pivot to its point of
                // action.
                compressiveForce += Vector3.Dot(force.magnitude, locationDirection);
                Vector3 normal = Vector3.Cross(locationDirection, forceDirection);
                // The tangent lies in the plane of the location and the force, at right angles to
                // the location.
                Vector3 tangent = Vector3.Cross(locationDirection, normal);
                float moment = Vector3.Dot(Rotation.Forward, force.location);
                float frictionForce = Vector3.Dot(force.magnitude, tangent);
                // Example: force (0,-2,0) at (0,0,-2) with Forward (0,0,-1). The compressive part
                // is 0, the normal is (-1,0,0) and the tangent (0,1,0). The moment is 2 and the
                // tangential part -2, so torqueForce changes by -4.
                torqueForce += moment * frictionForce;
            }

            // The location is a mean weighted by magnitude. Forces of 2 at (0,0,-2) and 6 at
            // (0,0,-4) give (0,0,-3.5). An empty list, or one with only zero forces, leaves
            // totalMag at 0 and makes the location NaN.
            float totalMag = 0;
            apparentForce = new Force();
            foreach (Force f in Forces)
            {
                float tmpMag = f.magnitude.Length();
                apparentForce.magnitude += f.magnitude;
                apparentForce.location += f.location * tmpMag;
                totalMag += tmpMag;
            }
            apparentForce.location /= totalMag;
            // Adding Pivot moves the point from this bone's pivot frame to the parent's, because
            // Pivot is measured from the parent's pivot.
            apparentForce.location += Pivot;

            if (parent != null)
                parent.Forces.Add(apparentForce);

            compressiveStress = compressiveForce / Shape.CrossSection.Area;
        }

        #region Hierarchical management

        /// <summary>
        /// Throws on a duplicate. Unlike ChangeParentBone, it does not remove the child from a
        /// previous parent's list.
        /// </summary>
        public void AddChildBone(Bone newChild)
        {
            if (children.Contains(newChild))
            {
                throw new ArgumentException("This child already exists. You can't add the same child to this bone twice.", "newChild");
            }
            this.children.Add(newChild);
            newChild.parent = this;
        }

        public void ChangeParentBone(Bone newParent)
        {
            if (this.parent != null)
                this.parent.children.Remove(this);

            this.parent = newParent;
            newParent.children.Add(this);
        }

        /// <summary>Bone this bone is attached to.</summary>
        public Bone Parent
        {
            get { return this.parent; }
        }

        /// <summary>
        /// Returns the live list, so changes made through it also change the tree.
        /// </summary>
        public List<Bone> Children
        {
            get { return children; }
        }

        #endregion

        public void Draw(Matrix creatureWorld, CameraMatrices cameraMatrices, float creatureRotation, bool isChild)
        {
            foreach (ModelMesh mesh1 in Bone.forceArrow.Meshes)
            {
                foreach (BasicEffect effect in mesh1.Effects)
                {
                    float forceMultiplier = 1;
                    // The arrow is scaled 15 across and to the bone's length along its axis, then
                    // placed at skeletalLocation pointing along Backward, both turned about Y by
                    // creatureRotation. Bones drawn with isChild false are doubled in size about
                    // the creature's translation.
                    effect.World = Matrix.CreateScale(new Vector3(
                        forceMultiplier * 15f, forceMultiplier * 15f, Shape.Length)) *
                        Matrix.CreateWorld(Vector3.Transform(skeletalLocation, Matrix.CreateRotationY(creatureRotation)) + creatureWorld.Translation,
                                Vector3.Transform(Rotation.Backward, Matrix.CreateRotationY(creatureRotation)), Vector3.Up) *
                        Matrix.CreateTranslation(-creatureWorld.Translation) * Matrix.CreateScale(isChild ? 1f : 2f) *
                        Matrix.CreateTranslation(creatureWorld.Translation);

                    effect.View = cameraMatrices.viewMatrix;
                    effect.Projection = cameraMatrices.projectionMatrix;
                    effect.DiffuseColor = debugColour;
                    // Example: stress 50 gives a ratio of 1 and colour (0.5,0.5,1). Stress -50
                    // gives (1,0.5,0.5), and zero stress gives white.
                    float diffRatio = compressiveStress * 0.02f;
                    float diffR = Math.Max(diffRatio, 0) + 1;
                    float diffG = -(Math.Min(diffRatio, 0) - 1);
                    float diffRatio2 = 1f / diffG;
                    float diffRatio3 = 1f / diffR;
                    effect.DiffuseColor = new Vector3(diffRatio3, Math.Min(diffRatio2, diffRatio3), diffRatio2);
                }
                mesh1.Draw();
                // The second pass mirrors the location and direction in X. Only World is replaced,
                // so the colour from the first pass carries over.
                foreach (BasicEffect effect in mesh1.Effects)
                {
                    float forceMultiplier = 1;
                    effect.World = Matrix.CreateScale(new Vector3(
                            forceMultiplier * 15f, forceMultiplier * 15f, Shape.Length)) *
                            Matrix.CreateWorld(Vector3.Transform(new Vector3(-skeletalLocation.X, skeletalLocation.Y, skeletalLocation.Z), Matrix.CreateRotationY(creatureRotation)) + creatureWorld.Translation,
                                                    Vector3.Transform(new Vector3(-Rotation.Backward.X, Rotation.Backward.Y, Rotation.Backward.Z), Matrix.CreateRotationY(creatureRotation)), Vector3.Up) *
                            Matrix.CreateTranslation(-creatureWorld.Translation) * Matrix.CreateScale(isChild ? 1f : 2f) *
                            Matrix.CreateTranslation(creatureWorld.Translation);
                }
                mesh1.Draw();
            }
            // Each arrow is scaled to 0.001 of the force magnitude and faces opposite the force
            // vector, using Right as the up vector.
            foreach (Force force in Forces)
            {
                foreach (ModelMesh mesh1 in Bone.forceArrow.Meshes)
                {
                    foreach (BasicEffect effect in mesh1.Effects)
                    {
                        float forceMulX = force.magnitude.Length() * 0.001f;
                        float forceMulY = force.magnitude.Length() * 0.001f;
                        float forceMulZ = force.magnitude.Length() * 0.001f;
                        effect.World = Matrix.CreateScale(new Vector3(
                                forceMulX, forceMulY, force.magnitude.Length() * 0.001f)) *
                            Matrix.CreateWorld(
                                Vector3.Transform(new Vector3(skeletalLocation.X, skeletalLocation.Y, skeletalLocation.Z) + force.location,
                                    Matrix.CreateRotationY(creatureRotation)) + creatureWorld.Translation,
                                    Vector3.Transform(-force.magnitude, Matrix.CreateRotationY(creatureRotation)), Vector3.Right) *
                            Matrix.CreateTranslation(-creatureWorld.Translation) * Matrix.CreateScale(isChild ? 1f : 2f) *
                            Matrix.CreateTranslation(creatureWorld.Translation);
                        effect.View = cameraMatrices.viewMatrix;
                        effect.Projection = cameraMatrices.projectionMatrix;
                        effect.DiffuseColor = new Vector3( 0,0,0);
                    }
                    mesh1.Draw();
                }
            }

                foreach (ModelMesh mesh1 in Bone.torqueArrow.Meshes)
                {
                    foreach (BasicEffect effect in mesh1.Effects)
                    {
                        // The size is the fourth root of the absolute torque times 0.01, so a
                        // torque of 10000 gives 0.1.
                        float torqueArrowSize = (float)Math.Sqrt(Math.Sqrt((double)(Math.Abs(torqueForce)))) * 0.01f;
                        Matrix q = mesh1.ParentBone.Transform * Matrix.CreateScale(new Vector3(torqueArrowSize, torqueArrowSize, torqueArrowSize)) *
                            Matrix.CreateRotationX((float)-Math.PI / 2) * Matrix.CreateRotationZ(-(float)Math.PI / 2);
                        // A positive torque reflects the arrow, so the sign of the torque shows as
                        // the arrow's turning direction.
                        if (torqueForce > 0)
                        {
                            Plane reflectionPlane = new Plane(Vector3.Left, Vector3.Up, Vector3.Zero);
                            q = q * Matrix.CreateReflection(reflectionPlane);
                        }

                        q = q * Rotation *
                            Matrix.CreateTranslation(skeletalLocation) *
                            (Matrix.CreateRotationY(creatureRotation) *
                            Matrix.CreateScale(isChild ? 1f : 2f) *
                            Matrix.CreateTranslation(creatureWorld.Translation));
                        effect.World = q;

                        effect.View = cameraMatrices.viewMatrix;
                        effect.Projection = cameraMatrices.projectionMatrix;
                        effect.DiffuseColor = new Vector3(0f, 0f, 1f);
                    }
                    mesh1.Draw();
                }

            // Children get the same isChild value, so the whole tree uses one scale.
            foreach (Bone child in children)
                child.Draw(creatureWorld, cameraMatrices, creatureRotation, isChild);
        }

        /// <summary>
        /// Appends in depth-first pre-order: each bone comes before its children, and children keep
        /// their list order.
        /// </summary>
        public void BuildAllBonesList(ref List<Bone> allBones)
        {
            allBones.Add(this);
            foreach (Bone child in children)
            {
                child.BuildAllBonesList(ref allBones);
            }
        }
    }
}
