using UnityEngine;
using UI;

namespace Game
{
    /// <summary>
    /// What the visual effect dialog edits: the animation reference of one object (a node, a
    /// card skin...), its colors and its preview.
    /// </summary>
    public abstract class VFXSelectSource
    {
        public abstract void changeProp(VisualEffectDialogInfo info);
        public abstract string[] getAnimationNames();
        public abstract VisualEffectDialogViewData getAnimationViewData();
        public abstract ColorModifyViewData[] getColorViewDatas();
        public abstract void resetColors();
        public abstract Color getAnimationColor(int index);
        public abstract void setAnimationColor(int index, Color color);
        public abstract VFXPreviewData getPreviewData();
    }
}
