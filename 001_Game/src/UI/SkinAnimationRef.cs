/*
 * Holds one skin's animation binding: a key, the animation reference, source and target positions
 * or variable names, an event reference, a blocking time and a list of color modifications. There
 * are two copy paths. The copy constructor copies the list but reuses animRef, eventReference and
 * each ColorModifyData, while Clone calls Clone on each of those. The static helpers store and
 * read the key as a property on a Node under NODE_CONST_KEY.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Game.Animations;
using TouhouCardEngine;

namespace UI
{
    public class SkinAnimationRef:IAnimationRef,ICloneable
    {
        public const string NODE_CONST_KEY = "EDITOR_ANIMATION_REF";
        public string key;
        public DefineReference animRef;

        public int sourcePosition;
        public int targetPosition;
        public string sourcePositionVarName;
        public string targetPositionVarName;
        public EventReference eventReference;
        public float blockSameTime;
        public List<ColorModifyData> colorModifies = new List<ColorModifyData>();

        /// <summary>
        /// Explicit IAnimationRef implementation that reads and writes the public animRef field.
        /// </summary>
        DefineReference IAnimationRef.animRef
        {
            get => animRef;
            set => animRef = value;
        }

        public static string getNodeKey(Node node)
        {
            return node.getProp<string>(NODE_CONST_KEY);
        }

        public static void setNodeKey(Node node,string value)
        {
            node.setProp(NODE_CONST_KEY,value);
        }

        /// <summary>
        /// Returns a new array, so changes to it do not affect colorModifies.
        /// </summary>
        public ColorModifyData[] getColorModifies()
        {
            return colorModifies.ToArray();
        }

        public ColorModifyData getColorModify(int index)
        {
            return colorModifies[index];
        }

        /// <summary>
        /// Removes every modify whose animationRef compares equal with ==; it may remove none.
        /// </summary>
        public void clearColorModify(DefineReference animRef)
        {
            colorModifies.RemoveAll(m => m.animationRef == animRef);
        }
        public void addColorModify(ColorModifyData modify)
        {
            colorModifies.Add(modify);
        }

        public SkinAnimationRef(string key, DefineReference animRef)
        {
            this.key = key;
            this.animRef = animRef;
        }

        public SkinAnimationRef(SkinAnimationRef other)
        {
            key = other.key;
            animRef = other.animRef;
            sourcePosition = other.sourcePosition;
            targetPosition = other.targetPosition;
            sourcePositionVarName = other.sourcePositionVarName;
            targetPositionVarName = other.targetPositionVarName;
            // A null list stays null here. Clone, by contrast, always starts from a new empty
            // list.
            colorModifies = other.colorModifies?.ToList();
            eventReference = other.eventReference;
            blockSameTime = other.blockSameTime;
        }

        public SkinAnimationRef Clone()
        {
            var ret=new SkinAnimationRef(key, animRef?.Clone())
            {
                sourcePosition=sourcePosition,
                targetPosition=targetPosition,
                sourcePositionVarName=sourcePositionVarName,
                targetPositionVarName= targetPositionVarName,
                eventReference= eventReference?.Clone(),
                blockSameTime = blockSameTime
            };
            // The target list comes from the field initializer, so a source with a null or empty
            // list yields an empty one.
            if (colorModifies != null && colorModifies.Count > 0)
            {
                foreach (var colorModify in colorModifies)
                {
                    ret.colorModifies.Add(colorModify.Clone());
                }
            }

            return ret;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
