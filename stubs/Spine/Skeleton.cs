// Stand-in for Spine.SkeletonData, Skeleton, Bone, Slot, Skin and the constraints (Spine runtime 3.7): skeleton data is art, so what the data lacks is a blank placeholder.
using System.Collections.Generic;

namespace Spine
{
    /// <summary>The shared data of a skeleton: its animations.</summary>
    public class SkeletonData
    {
        private readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

        /// <summary>Host side: gives the animation its length in seconds and no events; key its events
        /// on the animation returned (AddEvent). Entries already playing it see the new length.</summary>
        public Animation DefineAnimation(string animationName, float duration)
        {
            Animation animation = GetAnimation(animationName);
            animation.Duration = duration;
            animation.events.Clear();
            return animation;
        }

        /// <summary>The named animation; one the data lacks is a blank placeholder, 1 s long with no
        /// events.</summary>
        internal Animation GetAnimation(string animationName)
        {
            Animation animation;
            if (!animations.TryGetValue(animationName, out animation))
            {
                animation = new Animation(animationName, 1f);
                animations[animationName] = animation;
            }
            return animation;
        }
    }

    public class Skeleton
    {
        private readonly SkeletonData data;
        private readonly ExposedList<Bone> bones = new ExposedList<Bone>();
        private readonly ExposedList<Slot> slots = new ExposedList<Slot>();
        private readonly ExposedList<IkConstraint> ikConstraints = new ExposedList<IkConstraint>();
        public readonly ExposedList<TransformConstraint> transformConstraints = new ExposedList<TransformConstraint>();
        public readonly ExposedList<PathConstraint> pathConstraints = new ExposedList<PathConstraint>();

        public Skeleton(SkeletonData data)
        {
            this.data = data;
        }

        public SkeletonData Data { get { return data; } }
        public ExposedList<Slot> Slots { get { return slots; } }

        /// <summary>Empty unless the host adds constraints (the data has none).</summary>
        public ExposedList<IkConstraint> IkConstraints { get { return ikConstraints; } }

        public Skin Skin { get; private set; }

        /// <summary>The named bone; one the skeleton lacks is added as a blank placeholder at (0, 0).</summary>
        public Bone FindBone(string boneName)
        {
            foreach (Bone bone in bones)
            {
                if (bone.name == boneName)
                {
                    return bone;
                }
            }
            var added = new Bone(boneName);
            bones.Add(added);
            return added;
        }

        /// <summary>The named slot; one the skeleton lacks is added as a blank placeholder.</summary>
        public Slot FindSlot(string slotName)
        {
            foreach (Slot slot in slots)
            {
                if (slot.name == slotName)
                {
                    return slot;
                }
            }
            var added = new Slot(slotName);
            slots.Add(added);
            return added;
        }

        /// <summary>Skins are art: any name gives a blank skin of that name.</summary>
        public void SetSkin(string skinName)
        {
            Skin = new Skin(skinName);
        }

        /// <summary>Puts bones, slot colours and constraint mixes back to the setup pose (for
        /// placeholders: bones at (0, 0), white slots with a black dark colour, mixes of 1).</summary>
        public void SetToSetupPose()
        {
            foreach (Bone bone in bones)
            {
                bone.X = bone.Y = 0f;
            }
            foreach (Slot slot in slots)
            {
                slot.SetToSetupPose();
            }
            foreach (IkConstraint ik in ikConstraints)
            {
                ik.mix = 1f;
            }
            foreach (TransformConstraint tc in transformConstraints)
            {
                tc.rotateMix = tc.translateMix = tc.scaleMix = tc.shearMix = 1f;
            }
            foreach (PathConstraint pc in pathConstraints)
            {
                pc.rotateMix = pc.translateMix = 1f;
            }
        }
    }

    public class Bone
    {
        internal readonly string name;

        internal Bone(string name)
        {
            this.name = name;
        }

        /// <summary>The local position relative to the parent bone.</summary>
        public float X { get; set; }
        public float Y { get; set; }

        public override string ToString()
        {
            return name;
        }
    }

    public class Slot
    {
        internal readonly string name;
        public float r, g, b, a;

        /// <summary>The dark colour of two-colour tinting.</summary>
        public float r2, g2, b2;

        internal Slot(string name)
        {
            this.name = name;
            SetToSetupPose();
        }

        public float R { get { return r; } set { r = value; } }
        public float G { get { return g; } set { g = value; } }
        public float B { get { return b; } set { b = value; } }
        public float A { get { return a; } set { a = value; } }

        internal void SetToSetupPose()
        {
            r = g = b = a = 1f;
            r2 = g2 = b2 = 0f;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class Skin
    {
        public Skin(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class IkConstraint
    {
        public float mix = 1f;
    }

    public class TransformConstraint
    {
        public float rotateMix = 1f, translateMix = 1f, scaleMix = 1f, shearMix = 1f;
    }

    public class PathConstraint
    {
        public float rotateMix = 1f, translateMix = 1f;
    }
}
