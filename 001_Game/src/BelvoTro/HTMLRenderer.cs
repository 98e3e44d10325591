/*
 * Turns an HTML string into a vertical stack of TextMeshPro text blocks and image objects under
 * this transform. renderHTML parses the markup with HtmlAgilityPack and walks the tree depth first
 * without recursion, calling parseNode on entering a node and nodeExit on leaving it. Inline
 * elements append TextMeshPro rich-text tags to a shared text buffer, and block elements flush
 * that buffer into a text item taken from a reusable pool or cloned from a template. Images become
 * separate objects whose sprite ImageFromUrl downloads, and each placed item takes the next
 * sibling index so the hierarchy follows document order.
 */
using System.Collections.Generic;
using HtmlAgilityPack;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace BelvoTro
{
    public class HTMLRenderer : MonoBehaviour
    {
        /// <summary>
        /// Pool of text items reused across renders; null entries are skipped, and clones made at
        /// runtime are appended here.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private TextMeshProUGUI[] items = new TextMeshProUGUI[] { };
        /// <summary>
        /// Template cloned when the pool runs out; Awake hides it so only the clones show.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _item;
        [SerializeField]
        private Sprite defaultImg;
        /// <summary>
        /// Growable copy of items, built at the first clone, from which items is rebuilt after each
        /// addition.
        /// </summary>
        private List<TextMeshProUGUI> itemList;
        /// <summary>
        /// Image objects from the last render; unlike text items they are destroyed on the next
        /// render, not reused.
        /// </summary>
        private List<GameObject> objs = new List<GameObject>();
        /// <summary>
        /// Next sibling index for a placed item; it starts at 1, so content is placed from sibling
        /// index 1 onward.
        /// </summary>
        private int contentIndex = 1;
        [TextArea(5, 20)]
        [SerializeField]
        private string _html;
        /// <summary>
        /// Last markup rendered; Update compares it with _html to notice edits to the serialized
        /// field.
        /// </summary>
        private string _cachedHtml;
        /// <summary>
        /// Rich text gathered since the last flush; block elements turn it into one text item.
        /// </summary>
        private string currentSectionText;
        /// <summary>
        /// Position in items from which createItem looks for the next pooled item to hand out.
        /// </summary>
        private int currentIndex;
        /// <summary>
        /// Number for the next li of an ordered list.
        /// </summary>
        private int listOrder = 1;
        private bool listIsOrdered;
        /// <summary>
        /// Saved ordered flag and counter of each enclosing list; with an ol whose counter is at 3,
        /// a nested ul pushes (true, 3) and popping it lets the outer list go on with "3.".
        /// </summary>
        private Stack<KeyValuePair<bool, int>> listStates = new Stack<KeyValuePair<bool, int>>();
        /// <summary>
        /// The setter updates the cache too, so the render it does at once is not repeated by
        /// Update.
        /// </summary>
        public string Html { get => _html; set { _cachedHtml = value; _html = value; renderHTML(); } }
        /// <summary>
        /// Polls for changes to _html, so setting the field without the property still re-renders
        /// on the next frame.
        /// </summary>
        private void Update()
        {
            if (_cachedHtml != _html)
            {
                _cachedHtml = _html;
                renderHTML();
            }
        }
        void Awake()
        {
            _item.gameObject.SetActive(false);
        }
        /// <summary>
        /// Resets output before a render: pooled text items are deactivated and reused in order
        /// from index 0, image objects are destroyed.
        /// </summary>
        private void hideAll()
        {
            if (items != null)
                foreach (var e in items)
                    e?.gameObject?.SetActive(false);
            currentIndex = 0;
            foreach (var e in objs)
                Destroy(e);
            objs.Clear();
            contentIndex = 1;
        }
        /// <summary>
        /// Returns the first non-null pooled item at or after currentIndex, or clones the template
        /// and adds the clone to the pool; either way the item is activated and put at the next
        /// sibling index.
        /// </summary>
        private TextMeshProUGUI createItem()
        {
            for (int i = currentIndex; items != null && i < items.Length; i++)
            {
                if (items[i] != null)
                {
                    currentIndex = i + 1;
                    items[i].gameObject.SetActive(true);
                    items[i].transform.SetSiblingIndex(contentIndex++);
                    return items[i];
                }
            }
            // No free pooled item is left, so the template is cloned under this transform.
            var inst_item = Instantiate(_item, transform);
            inst_item.gameObject.SetActive(true);
            inst_item.transform.SetSiblingIndex(contentIndex++);
            if(itemList == null)
                itemList = new List<TextMeshProUGUI>(items);
            itemList.Add(inst_item);
            currentIndex++;
            items = itemList.ToArray();
            return inst_item;
        }
        /// <summary>
        /// Adds an Image object at the next sibling index and attaches ImageFromUrl, which starts
        /// loading url when ImageUrl is set.
        /// </summary>
        private void createImageItem(string url)
        {
            GameObject imgObj = new GameObject("Img");
            imgObj.transform.parent = transform;
            imgObj.transform.SetSiblingIndex(contentIndex++);
            // Assigning parent keeps the world transform, so scale is reset to 1 in the parent's
            // space.
            imgObj.transform.localScale = new Vector3(1, 1, 1);
            var img = imgObj.AddComponent<Image>();
            img.preserveAspect = true;
            img.sprite = defaultImg;
            imgObj.AddComponent<ImageFromUrl>().ImageUrl = url;
            objs.Add(imgObj);
        }
        /// <summary>
        /// List nesting depth, used as the left margin in em of text flushed inside lists.
        /// </summary>
        private int listIntent { get; set; }
        /// <summary>
        /// Handles entering a node; returns true only for head, script and style, which tells
        /// renderHTML to skip their children.
        /// </summary>
        private bool parseNode(HtmlNode node)
        {
            switch (node.Name.ToLower())
            {
                case "img":
                    string url = node.GetAttributeValue("src", "");
                    createImageItem(url);
                    break;
                case "head":
                case "script":
                case "style":
                    return true;
                case "ul":
                    // Text before the list is flushed first so it does not join the first item.
                    TryCreateNodeWithContent();
                    listStates.Push(new KeyValuePair<bool, int>(listIsOrdered, listOrder));
                    listIsOrdered = false;
                    listIntent++;
                    break;
                case "ol":
                    TryCreateNodeWithContent();
                    listStates.Push(new KeyValuePair<bool, int>(listIsOrdered, listOrder));
                    listIsOrdered = true;
                    listOrder = 1;
                    listIntent++;
                    break;
                case "a":
                    string link = node.GetAttributeValue("href", "");
                    // The href opens a link tag with blue underlined text; nodeExit closes all
                    // three tags.
                    currentSectionText += "<link=\"" + link + "\"><color=blue><u>";
                    break;
                case "figcaption":
                case "p":
                case "h1":
                case "h2":
                case "h3":
                case "h4":
                case "h5":
                case "h6":
                case "h7":
                case "header":
                case "footer":
                    TryCreateNodeWithContent();
                    break;
                case "li":
                    TryCreateNodeWithContent();
                    // Earlier text is flushed, then the buffer starts with a marker; the third li
                    // of an ordered list begins "3. ", an unordered one "· ".
                    currentSectionText += listIsOrdered ? $"{listOrder++}. " : "· ";
                    break;
                case "br":
                    currentSectionText += "\n";
                    break;
                case "b":
                case "em":
                case "strong":
                    currentSectionText += "<b>";
                    break;
                case "i":
                    currentSectionText += "<i>";
                    break;
                case "u":
                    currentSectionText += "<u>";
                    break;
                case "del":
                case "strike":
                    currentSectionText += "<s>";
                    break;
                case "#text":
                    // Text nodes are trimmed and whitespace-only ones are dropped.
                    string txt = node.InnerText.Trim();
                    if (txt == "")
                        break;
                    currentSectionText += txt;
                    break;
                case "#comment":
                    break;
                case "html":
                    break;
                case "body":
                    break;
                case "div":
                    break;
                case "span":
                    break;
                case "noscript":
                    break;
                case "label":
                    break;
                case "article":
                    break;
                case "figure":
                    break;
                case "hr":
                    break;
                default:
                    Debug.Log("Unhandle node: " + node.Name);
                    break;
            }
            return false;
        }
        /// <summary>
        /// Flushes the buffer into a text item and clears it; returns null without taking an item
        /// when the buffer is null or empty.
        /// </summary>
        private TextMeshProUGUI TryCreateNodeWithContent()
        {
            if (string.IsNullOrEmpty(currentSectionText))
                return null;
            var inst_item = createItem();
            // Entity-encoded angle brackets are turned into real < and > characters before the
            // text is set.
            currentSectionText = currentSectionText.Replace("&lt;", "<").Replace("&gt;", ">");

            if (listIntent > 0)
                currentSectionText = string.Format("<margin={0}em>", (float)listIntent) + currentSectionText;
            inst_item.text = currentSectionText;
            currentSectionText = "";
            return inst_item;
        }
        /// <summary>
        /// Handles leaving a node: block elements flush their text and get a style from the default
        /// TextMeshPro style sheet, inline elements close their tags, and lists restore the
        /// enclosing list state.
        /// </summary>
        private void nodeExit(HtmlNode node)
        {
            TextMeshProUGUI inst_item = null;
            switch (node.Name.ToLower())
            {
                case "p":
                case "h1":
                case "h2":
                case "h3":
                case "h4":
                case "h5":
                case "h6":
                case "h7":
                case "header":
                case "footer":
                case "li":
                case "figcaption":
                    inst_item = TryCreateNodeWithContent();
                    break;
                case "b":
                case "em":
                case "strong":
                    currentSectionText += "</b>";
                    break;
                case "i":
                    currentSectionText += "</i>";
                    break;
                case "u":
                    currentSectionText += "</u>";
                    break;
                case "del":
                case "strike":
                    currentSectionText += "</s>";
                    break;
                case "ul":
                case "ol":
                    // Each ul/ol exit pops the state its entry pushed, giving back the outer
                    // list's flag and counter.
                    listIntent--;
                    var listState = listStates.Pop();
                    listIsOrdered = listState.Key;
                    listOrder = listState.Value;
                    break;
                case "a":
                    currentSectionText += "</u></color></link>";
                    break;
            }
            // Styles apply only when this exit produced an item; with an empty buffer nothing is
            // styled.
            if (inst_item == null)
                return;
            var styleSheet = TMP_Settings.defaultStyleSheet;
            // h1, h2, h3 and figcaption get styles named after them (caption for figcaption);
            // every other block, h4 included, gets normal.
            switch (node.Name.ToLower())
            {
                case "h1":
                    inst_item.textStyle = styleSheet.GetStyle("h1");
                    break;
                case "h2":
                    inst_item.textStyle = styleSheet.GetStyle("h2");
                    break;
                case "h3":
                    inst_item.textStyle = styleSheet.GetStyle("h3");
                    break;
                case "figcaption":
                    inst_item.textStyle = styleSheet.GetStyle("caption");
                    break;
                default:
                    inst_item.textStyle = styleSheet.GetStyle("normal");
                    break;
            }

        }
        /// <summary>
        /// Clears earlier output and list state, loads _cachedHtml and walks the tree, then flushes
        /// any text left in the buffer.
        /// </summary>
        private void renderHTML()
        {
            hideAll();
            listIntent = 0;
            listStates.Clear();
            var doc = new HtmlDocument();
            doc.LoadHtml(_cachedHtml);
            HtmlNode node = doc.DocumentNode.FirstChild;
            while (node != null)
            {
                // Descend when the node has children and parseNode did not ask to skip them.
                if (parseNode(node) == false && node.FirstChild != null)
                {
                    node = node.FirstChild;
                    continue;
                }
                else if (node.NextSibling != null)
                {
                    // The node is done, so it is exited before moving to its next sibling.
                    nodeExit(node);
                    node = node.NextSibling;
                    continue;
                }
                else
                {
                    // Climb upward, exiting each ancestor, until one has a next sibling; reaching
                    // the root ends the walk with node null.
                    node = node.ParentNode;
                    while (node != null)
                    {
                        nodeExit(node);
                        if (node.NextSibling != null)
                        {
                            node = node.NextSibling;
                            break;
                        }
                        node = node.ParentNode;
                    }
                    continue;
                }
            }
            // Text left outside any block (a plain text document) makes the last block.
            TryCreateNodeWithContent();
            // Layout is rebuilt at once so sizes reflect the new content in this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform);
        }

    }
    /// <summary>
    /// Downloads the image at ImageUrl and shows it on the Image of this object, freeing the
    /// texture and sprite it made when replaced or destroyed.
    /// </summary>
    [RequireComponent(typeof(Image))]
    class ImageFromUrl : MonoBehaviour
    {
        private Image img => GetComponent<Image>();
        [SerializeField]
        private string _imageUrl = "";
        public string ImageUrl { get => _imageUrl; set { _imageUrl = value; loadImage(); } }
        /// <summary>
        /// Pending or last request, kept so OnDestroy can unsubscribe from it.
        /// </summary>
        UnityWebRequestAsyncOperation requestOP;
        /// <summary>
        /// Set in OnDestroy so a request finishing later does not touch this object.
        /// </summary>
        bool destroyed;
        Texture2D loadedTexture;
        Sprite loadedSprite;
        /// <summary>
        /// Loads again each time the object is enabled, as well as when ImageUrl is set.
        /// </summary>
        void OnEnable()
        {
            loadImage();
        }
        void OnDestroy()
        {
            destroyed = true;
            if (requestOP != null)
                requestOP.completed -= requestHandler;
            releaseLoaded();
        }
        private void releaseLoaded()
        {
            if (loadedSprite != null)
                Destroy(loadedSprite);
            if (loadedTexture != null)
                Destroy(loadedTexture);
        }
        /// <summary>
        /// An empty URL clears the sprite; otherwise a texture request is sent and requestHandler
        /// handles its completion.
        /// </summary>
        private void loadImage()
        {
            if (string.IsNullOrEmpty(_imageUrl))
            {
                img.sprite = null;
                return;
            }
            var url = ImageUrl;
            if (url.StartsWith("//"))
            {
                url = "https:"+ImageUrl;
            }
            var request = UnityWebRequestTexture.GetTexture(url);
            requestOP = request.SendWebRequest();
            requestOP.completed += requestHandler;
        }
        /// <summary>
        /// Runs when the request finishes; on success it builds a texture and a sprite from the
        /// downloaded bytes and shows them.
        /// </summary>
        private void requestHandler(AsyncOperation op)
        {
            var requestOP = op as UnityWebRequestAsyncOperation;
            if (destroyed)
            {
                return;
            }
            var request = requestOP.webRequest;
            // 检查如果失败 返回null
            if (request.result == UnityWebRequest.Result.ProtocolError || request.result == UnityWebRequest.Result.ConnectionError || request.downloadHandler.data == null)
            {
                // Protocol or connection errors, or no data, leave the image without a sprite.
                img.sprite = null;
                return;
            }
            // The previous texture and sprite are destroyed before new ones replace them.
            releaseLoaded();
            Texture2D texture = loadedTexture = new Texture2D(512, 512, TextureFormat.RGB24, true);
            // LoadImage resizes the texture to the decoded image, so the 512 by 512 size given
            // above does not last.
            texture.LoadImage(request.downloadHandler.data);
            // The sprite covers the whole texture with its pivot at the bottom-left corner.
            img.sprite = loadedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }
    }
}
