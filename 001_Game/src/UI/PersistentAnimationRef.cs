/*
 * Pairs an animation reference with an ordered list of color modifications, exposing the public
 * field through the explicit IAnimationRef property. The copy constructor shares the reference and
 * the list's items in a new list, while Clone deep-copies both through their own Clone methods.
 */
namespace UI
{
    using BJSYGameCore;
    using Game;
    using Game.Animations;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TouhouCardEngine;
    using TouhouCardEngine.Interfaces;
    using UnityEngine;

    public class PersistentAnimationRef : IAnimationRef, System.ICloneable
    {
        public DefineReference animRef;
        DefineReference IAnimationRef.animRef
        {
            get => animRef;
            set => animRef = value;
        }

        public List<ColorModifyData> colorModifies = new List<ColorModifyData>();

        /// <summary>
        /// Starts from a DefineReference built from (0, 0) and an empty list.
        /// </summary>
        public PersistentAnimationRef() : this(new DefineReference(0, 0))
        {
        }

        public PersistentAnimationRef(DefineReference animRef)
        {
            this.animRef = animRef;
        }

        public PersistentAnimationRef(PersistentAnimationRef other)
        {
            animRef = other.animRef;
            // A null source list stays null here, unlike Clone, which always yields an empty list.
            colorModifies = other.colorModifies?.ToList();
        }

        public ColorModifyData[] getColorModifies()
        {
            // Returns a copy, so changing the array leaves the list as it was.
            return colorModifies.ToArray();
        }

        public ColorModifyData getColorModify(int index)
        {
            return colorModifies[index];
        }

        public void clearColorModify(DefineReference animRef)
        {
            // Drops every entry whose animationRef equals the argument by ==; none matching leaves
            // the list unchanged.
            colorModifies.RemoveAll(m => m.animationRef == animRef);
        }

        public void addColorModify(ColorModifyData modify)
        {
            colorModifies.Add(modify);
        }

        public PersistentAnimationRef Clone()
        {
            var output = new PersistentAnimationRef();
            // A null source reference stays null, replacing the (0, 0) default.
            output.animRef = this.animRef?.Clone();
            if (this.colorModifies != null && this.colorModifies.Count > 0)
            {
                foreach(var m in this.colorModifies)
                    output.colorModifies.Add(m.Clone());
            }
            return output;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
