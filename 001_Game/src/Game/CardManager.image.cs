/*
 * Lets the user pick an external image as a Sprite, and rewrites the image keys stored in a card
 * pool through getFixedResourcePath. It fixes the key of the pool cover, the card skins and the
 * buff skins.
 */
using System;
using System.Threading.Tasks;
using BJSYGameCore;
using Controllers;
using SFB;
using TouhouCardEngine;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UI;
using UI.CardSelect;
using UI.CMask;
using UI.Editor;
using UI.MessageBoxPage;
using UI.PageControllers;
using UI.StateListener;
using UI.WorkshopPage;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Object = UnityEngine.Object;

namespace Game
{
    public partial class CardManager
    {
        public Task<Sprite> selectExternalImage(int width = 512, int height = 512)
        {
            // The requested width and height are only passed on to the PC file picker; any
            // resizing or limits happen there.
            return selectExternalImageForPC(width, height);
        }
        
        /// <summary>
        /// Each key is replaced by getFixedResourcePath's result, one at a time. The cover key is
        /// resolved against the info's localized resources, and the card and buff skin keys against
        /// the pool's localized resource list.
        /// </summary>
        public async Task fixIncorrectPathImages(CardPoolInfo cardPoolInfo, CardPool cardPool)
        {
            cardPoolInfo.imageResPathKey =
                await getFixedResourcePath(cardPoolInfo.localizedResources, cardPoolInfo.imageResPathKey);
            foreach (var cardSkinList in cardPool.cardSkinList)
            {
                cardSkinList.imagePathKey = await getFixedResourcePath(cardPool.localizedResourceList, cardSkinList.imagePathKey);
            }
            foreach (var skin in cardPool.buffSkinList)
            {
                skin.imagePathKey = await getFixedResourcePath(cardPool.localizedResourceList, skin.imagePathKey);
            }            
        }
    }
}
