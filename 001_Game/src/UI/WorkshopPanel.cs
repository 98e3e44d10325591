/*
 * Drives a Unity workshop screen for browsing, inspecting, commenting on, downloading and
 * uploading card pools and cards, but makes no decisions of its own. The public set, update and
 * show methods copy prepared view data and strings into serialized widgets. Awake wires each
 * widget's clicks, edits and value changes to C# events, which a controlling object subscribes to.
 * Page switching is enum-driven: each page method turns on the child object matching the enum
 * value and turns off the rest. List rows and hot slots report clicks as indices, so the
 * subscriber maps each index back to the data array it passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BJSYGameCore.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class WorkshopPanel : UIObject
    {
        /// <summary>
        /// Forwarded to onReturnClick in Awake; the panel does not close itself.
        /// </summary>
        [SerializeField] private Button _returnButton;

        /// <summary>
        /// The four top-level pages; setWorkshopPage keeps one active, matching the WorkshopPage
        /// value.
        /// </summary>
        [SerializeField] private GameObject _workshopBrowsePage;
        [SerializeField] private GameObject _workshopCardPoolDetailsPage;
        [SerializeField] private GameObject _workshopCardDetailsPage;
        [SerializeField] private GameObject _workshopLoadingPage;


        /// <summary>
        /// Transient hint shown and hidden through showHintMessage and hideHintMessage.
        /// </summary>
        [SerializeField] private HintMessage _hintMessage;

        [Header("Rule Panel")]
        [SerializeField] private GameObject _rulePanelObj;
        /// <summary>
        /// Shows rule text passed to showWorkshopRule, opened when the subscriber handles
        /// onClickWorkshopRuleViewButton.
        /// </summary>
        [SerializeField] private EULAPanel _ruleEulaPanel;

        [Header("Card Details")]
        [SerializeField] private Card _cardDetailsPreview;
        [SerializeField] private TextMeshProUGUI _cardDetailsCreatorText;
        [SerializeField] private TextMeshProUGUI _cardDetailsCardPoolText;
        [SerializeField] private CardViewDeckCardListItem _cardDetailsCharacterItem;
        [SerializeField] private TextMeshProUGUI _cardDetailsFlavorText;

        /// <summary>
        /// Rating fields take preformatted strings; no counting or formatting happens in this
        /// class.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _cardDetailsRatingTextPositive;
        [SerializeField] private TextMeshProUGUI _cardDetailsRatingTextNegative;

        /// <summary>
        /// One row per sound name; row clicks are turned into the row's index before
        /// onCardDetailsSoundPlayClicked is raised.
        /// </summary>
        [SerializeField] private ElementList _cardDetailsSoundList;

        [SerializeField] private WorkshopCommentList _cardDetailsCommentList;

        /// <summary>
        /// These tabs only raise onCardDetailsTabClick; the visible page changes only when the
        /// subscriber calls setCardDetailsPage.
        /// </summary>
        [SerializeField] private Button _cardDetailsCardTabButton;
        [SerializeField] private Button _cardDetailsCommentsTabButton;

        [SerializeField] private Button _cardDetailsCommentButton;

        [SerializeField] private GameObject _cardDetailsCardPage;
        [SerializeField] private GameObject _cardDetailsCommentsPage;

        [Header("Tasks")]
        [SerializeField] private Text _downloadButtonText;
        [SerializeField] private Slider _downloadProgressSlider;
        /// <summary>
        /// Shares a slot with the upload button; switchUploadOrDownloadButton shows one of the two.
        /// </summary>
        [SerializeField] private Button _downloadButton;

        [Header("Card Pool Details")]
        [SerializeField] private DeckListItem _cardPoolDetailsHeader;
        [SerializeField] private TextMeshProUGUI _cardPoolDetailsCreatorText;
        [SerializeField] private Button _cardPoolDetailsCreatorButton;
        [SerializeField] private TextMeshProUGUI _cardPoolDetailsDescriptionText;
        [SerializeField] private TextMeshProUGUI _cardPoolDetailsCardCountText;
        [SerializeField] private TextMeshProUGUI _cardPoolDetailsCreateTimeText;
        [SerializeField] private TextMeshProUGUI _cardPoolDetailsVersionText;
        [SerializeField] private TextMeshProUGUI _cardPoolDetailsDependenciesText;
        [SerializeField] private TextMeshProUGUI _cardPoolDetailsRatingTextPositive;
        [SerializeField] private TextMeshProUGUI _cardPoolDetailsRatingTextNegative;

        [SerializeField] private WorkshopCommentList _cardPoolDetailsCommentList;

        [SerializeField] private Button _cardPoolDetailsInfoTabButton;
        [SerializeField] private Button _cardPoolDetailsCommentsTabButton;

        [SerializeField] private Button _cardPoolDetailsCommentButton;

        [SerializeField] private GameObject _cardPoolDetailsCommentsPage;
        [SerializeField] private GameObject _cardPoolDetailsCardsPage;

        /// <summary>
        /// The state label's visibility and its colour and text are set by separate methods, so
        /// hiding it keeps the last text.
        /// </summary>
        [SerializeField] private GameObject _cardPoolDetailsStateObj;
        [SerializeField] private TextMeshProUGUI _cardPoolDetailsStateText;

        [SerializeField] private GameObject _cardPoolDetailsReviewObj;
        [SerializeField] private TextMeshProUGUI _cardPoolDetailsReviewText;

        [Header("Filters")]
        [SerializeField] private GameObject _homeTopBar;
        [SerializeField] private Dropdown _sortBy;
        [SerializeField] private InputField _searchFilter;
        [SerializeField] private Button _viewMineButton;
        [SerializeField] private Button _homeButton;
        [SerializeField] private Button _uploadButton;

        [Header("Viewing User")]
        [SerializeField] private GameObject _viewingUserTopBar;
        [SerializeField] private TextMeshProUGUI _viewingUserLabelText;


        [Header("Hot CardPools")]
        [SerializeField] private GameObject _hotCardPoolsPage;
        /// <summary>
        /// Fixed slots set in the inspector; updateHotCardPools hides unused slots and ignores data
        /// beyond the slot count.
        /// </summary>
        [SerializeField] private WorkshopCardPoolItem[] _hotWorkshopCardPoolItems;



        [Header("Browse CardPools")]
        [SerializeField] private GameObject _browseCardPoolsPage;
        /// <summary>
        /// Rows come and go with the data length; the click handler is attached to and detached
        /// from rows through the list's callbacks.
        /// </summary>
        [SerializeField] private ElementList _browseCardPoolItemList;
        [SerializeField] private GameObject _browseContentObj;
        [SerializeField] private GameObject _loadingObj;
        [SerializeField] private GameObject _warningObj;


        /// <summary>
        /// Refresh and paging raise events only; prev and next report false and true through
        /// onPageButtonClicked.
        /// </summary>
        [SerializeField] private Button _refreshButton;
        [SerializeField] private Button _prevPageButton;
        [SerializeField] private Button _nextPageButton;
        [SerializeField] private TextMeshProUGUI _pageText;

        [Header("Comment Dialog")]
        [SerializeField] private GameObject _commentDialogObj;
        [SerializeField] private CommentDialog _commentDialog;

        [Header("Select Upload Pool")]
        [SerializeField] private GameObject _selectUploadPoolObj;
        /// <summary>
        /// Lists the local pools that can be uploaded; an item click is forwarded as its index.
        /// </summary>
        [SerializeField] private DeckViewPanel _selectUploadPoolView;
        [SerializeField] private Button _selectUploadPoolCloseButton;

        [Header("Upload Pool")]
        [SerializeField] private GameObject _uploadPoolObj;
        /// <summary>
        /// Upload form; setUploadingPool fills it and resets the description and agreement for each
        /// new pool.
        /// </summary>
        [SerializeField] private DeckListItem _uploadPoolHeader;
        [SerializeField] private TextMeshProUGUI _uploadPoolCardCount;
        [SerializeField] private TextMeshProUGUI _uploadPoolVersion;
        [SerializeField] private TextMeshProUGUI _uploadPoolDependencyText;
        [SerializeField] private TMP_InputField _uploadPoolDescInputField;
        [SerializeField] private Toggle _uploadPoolRuleAgreeToggle;
        [SerializeField] private Button _uploadWorkshopRuleViewButton;
        [SerializeField] private Button _uploadConfirmButton;
        [SerializeField] private Button _uploadCloseButton;

        /// <summary>
        /// Each page object is active only when page equals its value, so one valid value shows one
        /// page and hides the other three.
        /// </summary>
        public void setWorkshopPage( WorkshopPage page )
        {
            _workshopBrowsePage.SetActive( page == WorkshopPage.Browse );
            _workshopCardPoolDetailsPage.SetActive( page == WorkshopPage.CardPoolDetails );
            _workshopCardDetailsPage.SetActive( page == WorkshopPage.CardDetails );
            _workshopLoadingPage.SetActive( page == WorkshopPage.Loading );
        }

        /// <summary>
        /// true shows the download button and hides upload, false does the reverse; both are never
        /// shown together.
        /// </summary>
        public void switchUploadOrDownloadButton( bool download )
        {
            _uploadButton.gameObject.SetActive( !download );
            _downloadButton.gameObject.SetActive( download );
        }

        public void showHintMessage( string text ) { _hintMessage.show( text ); }
        public void hideHintMessage() { _hintMessage.hide(); }


        /// <summary>
        /// base.Awake runs first, then every widget is wired once here; the events are read at
        /// click time, so handlers subscribed after Awake still receive clicks.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // The null-conditional call makes a click with no subscribers a no-op instead of
            // throwing.
            _returnButton.onClick.AddListener( () => onReturnClick?.Invoke() );

            Awake_CardPoolList();
            Awake_CardPoolDetails();
            Awake_UploadPanel();
            Awake_CommentDialog();

            Awake_CardDetails();
        }

        public event Action onReturnClick;

        #region Card Details


        /// <summary>
        /// Comments page for Comments, card page for Card; other values hide both.
        /// </summary>
        public void setCardDetailsPage( CardDetailPage page )
        {
            _cardDetailsCommentsPage.SetActive( page == CardDetailPage.Comments );
            _cardDetailsCardPage.SetActive( page == CardDetailPage.Card );
        }

        /// <summary>
        /// Fills every card-detail widget from one view-data object; details.sounds must be
        /// non-null because its Length is read.
        /// </summary>
        public void setCardDetails( WorkshopCardDetailsViewData details )
        {
            Game.UIHelper.updateCard( _cardDetailsPreview, details.card );

            Game.UIHelper.setImage( _cardDetailsPreview, details.cardImage );
            _cardDetailsCreatorText.text       = details.creator;
            _cardDetailsCardPoolText.text      = details.cardPoolName;
            _cardDetailsCharacterItem.updateView( details.characterName, details.characterIcon );
            _cardDetailsFlavorText.text        = details.flavor;
            _cardDetailsRatingTextPositive.text = details.positiveRating;
            _cardDetailsRatingTextNegative.text = details.negativeRating;

            // Row count equals the sound count and row i shows sounds[i]; with three sounds, three
            // rows show sounds[0] to sounds[2]. The other two callbacks add and remove the same
            // handler, keeping it paired with each row's lifetime.
            _cardDetailsSoundList.updateList(
                                         details.sounds.Length,
                                         ( i, rect ) =>
                                         {
                                             rect.GetComponent< WorkshopCardDetailsSoundItem >().setText( details.sounds[ i ] );
                                         },
                                         ( rect ) =>
                                         {
                                             rect.GetComponent< WorkshopCardDetailsSoundItem >().onButtonClick
                                                 += onCardDetailsSoundPlayClickedCallback;
                                         },
                                         ( rect ) =>
                                         {
                                             rect.GetComponent< WorkshopCardDetailsSoundItem >().onButtonClick
                                                 -= onCardDetailsSoundPlayClickedCallback;
                                         }
                                     );
        }

        /// <summary>
        /// The error flag goes straight to the comment list, which decides how to show a failed
        /// load.
        /// </summary>
        public void setCardComments( WorkshopCommentViewData[] comments, bool error )
        {
            _cardDetailsCommentList.updateComments( comments, error );
        }

        /// <summary>
        /// Page label and button state for card comments are pushed separately from the comments
        /// themselves.
        /// </summary>
        public void setCardCommentPageText( string pageText )
        {
            _cardDetailsCommentList.setPageText( pageText );
        }

        public void setCardCommentPageButtonInteractable( bool prev, bool next )
        {
            _cardDetailsCommentList.setPageButtonInteractable( prev, next );
        }

        /// <summary>
        /// Turns card-detail widget events into panel events; tab and comment clicks carry no card
        /// data, so the subscriber must track which card is open.
        /// </summary>
        private void Awake_CardDetails()
        {
            _cardDetailsCardTabButton.onClick.AddListener( () => onCardDetailsTabClick?.    Invoke(CardDetailPage.Card) );
            _cardDetailsCommentsTabButton.onClick.AddListener( () => onCardDetailsTabClick?.Invoke(CardDetailPage.Comments) );

            _cardDetailsCommentButton.onClick.AddListener( () => { onCardDetailsCommentButtonClick?.Invoke(); } );

            // next is true for the forward page button and false for back, as the comment list
            // reports it.
            _cardDetailsCommentList.onPageButtonClick += next => { onCardDetailsCommentPageButtonClick?.Invoke(next); };
        }

        /// <summary>
        /// Converts the clicked row into its position in the sound list, which matches the index
        /// into details.sounds used to fill it.
        /// </summary>
        private void onCardDetailsSoundPlayClickedCallback( WorkshopCardDetailsSoundItem item )
        {
            onCardDetailsSoundPlayClicked?.Invoke(_cardDetailsSoundList.indexOf(item));
        }

        public event Action< int > onCardDetailsSoundPlayClicked;

        public event Action< CardDetailPage > onCardDetailsTabClick;

        public event Action onCardDetailsCommentButtonClick;

        public event Action< bool > onCardDetailsCommentPageButtonClick;

        #endregion

        #region CardPool Details

        /// <summary>
        /// Info shows the cards page object, Comments the comments page; other values hide both.
        /// </summary>
        public void setCardPoolDetailsPage( CardPoolDetailPage page )
        {
            _cardPoolDetailsCommentsPage.SetActive( page == CardPoolDetailPage.Comments );
            _cardPoolDetailsCardsPage.SetActive( page == CardPoolDetailPage.Info );
        }

        /// <summary>
        /// The header takes the list-item view data, while every other field takes a ready-made
        /// string from details.
        /// </summary>
        public void setCardPoolDetails( DeckListItemViewData viewData, WorkshopCardPoolDetailsViewData details )
        {
            _cardPoolDetailsHeader.updateView( viewData );
            _cardPoolDetailsCreatorText.text         = details.creator;
            _cardPoolDetailsCreateTimeText.text      = details.creationTime;
            _cardPoolDetailsCardCountText.text       = details.cardCount;
            _cardPoolDetailsDescriptionText.text     = details.description;
            _cardPoolDetailsVersionText.text         = details.version;
            _cardPoolDetailsDependenciesText.text    = details.dependencies;
            _cardPoolDetailsRatingTextPositive.text  = details.positiveRating;
            _cardPoolDetailsRatingTextNegative.text  = details.negativeRating;
        }

        /// <summary>
        /// Card-pool comments use their own comment list, so card and pool comment paging never
        /// share state.
        /// </summary>
        public void setCardPoolComments( WorkshopCommentViewData[] comments, bool error )
        {
            _cardPoolDetailsCommentList.updateComments( comments, error );
        }

        public void setCardPoolCommentPageText( string pageText )
        {
            _cardPoolDetailsCommentList.setPageText( pageText );
        }

        public void setCardPoolCommentPageButtonInteractable( bool prev, bool next )
        {
            _cardPoolDetailsCommentList.setPageButtonInteractable( prev, next );
        }

        /// <summary>
        /// Colour and text change together, but visibility is controlled only by
        /// setCardPoolDetailsStateVisible.
        /// </summary>
        public void setCardPoolDetailsState( Color color, string state )
        {
            _cardPoolDetailsStateText.color =  color;
            _cardPoolDetailsStateText.text  =  state;
        }

        public void setCardPoolDetailsStateVisible( bool visible )
        {
            _cardPoolDetailsStateObj.SetActive( visible );
        }

        /// <summary>
        /// Text and visibility of the review area are set independently, like the state label.
        /// </summary>
        public void setReviewsText( string reviewText )
        {
            _cardPoolDetailsReviewText.text = reviewText;
        }

        public void setReviewsVisible( bool visible )
        {
            _cardPoolDetailsReviewObj.SetActive( visible );
        }

        /// <summary>
        /// Shows or hides only the slider; the download button and its text are unaffected.
        /// </summary>
        public void setDownloadProgressVisible( bool visible )
        {
            _downloadProgressSlider.gameObject.SetActive( visible );
        }

        /// <summary>
        /// Unity's Slider clamps the value to its configured min and max.
        /// </summary>
        public void setDownloadProgress( float progress )
        {
            _downloadProgressSlider.value = progress;
        }

        /// <summary>
        /// Lets the subscriber block repeated download clicks while a task runs.
        /// </summary>
        public void setDownloadButtonInteractable( bool value )
        {
            _downloadButton.interactable = value;
        }

        public void setDownloadButtonText( string text )
        {
            _downloadButtonText.text = text;
        }

        /// <summary>
        /// Wires card-pool-detail widgets to panel events, including the download button from the
        /// Tasks group.
        /// </summary>
        private void Awake_CardPoolDetails()
        {
            _cardPoolDetailsHeader.onClickDeleteButton += item => { onCardPoolDetailsDeleteClicked?.Invoke(); };

            _cardPoolDetailsCreatorButton.onClick.AddListener( () => { onCardPoolDetailsCreatorClicked?.Invoke(); } );

            _cardPoolDetailsInfoTabButton.onClick.AddListener( () => onCardPoolDetailsTabClick?.Invoke(CardPoolDetailPage.Info) );

            _cardPoolDetailsCommentsTabButton.onClick.AddListener( () => onCardPoolDetailsTabClick?.Invoke(CardPoolDetailPage.Comments) );

            _cardPoolDetailsCommentButton.onClick.AddListener( () => { onCardPoolDetailsCommentButtonClick?.Invoke(); } );

            _cardPoolDetailsCommentList.onPageButtonClick += next => { onCardPoolDetailsCommentPageButtonClick?.Invoke(next); };

            // Download clicks carry no pool data; the subscriber acts on whichever pool it last
            // displayed.
            _downloadButton.onClick.AddListener( () => onCardPoolDetailsDownloadClick?.Invoke() );
        }

        public event Action onCardPoolDetailsDeleteClicked;

        public event Action onCardPoolDetailsCreatorClicked;

        public event Action onCardPoolDetailsDownloadClick;

        public event Action< CardPoolDetailPage > onCardPoolDetailsTabClick;

        public event Action onCardPoolDetailsCommentButtonClick;

        public event Action< bool > onCardPoolDetailsCommentPageButtonClick;

        #endregion

        #region Card Pool List

        /// <summary>
        /// In user-viewing mode the viewing-user bar and home button appear, while the home bar and
        /// view-mine button hide; false restores the home layout.
        /// </summary>
        public void setViewingUser( bool viewingUser )
        {
            _viewingUserTopBar.SetActive( viewingUser );
            _homeTopBar.SetActive( !viewingUser );

            _viewMineButton.gameObject.SetActive( !viewingUser );
            _homeButton.gameObject.SetActive( viewingUser );
        }

        public void setViewingUserLabel( string label ) { _viewingUserLabelText.text = label; }

        /// <summary>
        /// Affects only view-mine, search and sort; refresh, paging, home and upload stay as they
        /// were.
        /// </summary>
        public void setBrowseComponentsInteractable( bool interactable )
        {
            _viewMineButton.interactable = interactable;

            _searchFilter.interactable = interactable;
            _sortBy.interactable       = interactable;
        }

        /// <summary>
        /// Options are replaced, not appended, so the index later passed to onSortChanged is a
        /// position in sortNames.
        /// </summary>
        public void setSortItems( string[] sortNames )
        {
            _sortBy.ClearOptions();
            _sortBy.AddOptions( sortNames.ToList() );
        }

        /// <summary>
        /// Switches to the hot page, then fills slots in order; with four slots and two entries,
        /// slots 0 and 1 show data and 2 and 3 hide, and with six entries only the first four are
        /// shown.
        /// </summary>
        public void updateHotCardPools( WorkshopCardPoolItemViewData[] viewData )
        {
            _browseCardPoolsPage.SetActive( false );
            _hotCardPoolsPage.SetActive( true );

            for( int i = 0 ; i < _hotWorkshopCardPoolItems.Length ; i++ )
            {
                var itemObj = _hotWorkshopCardPoolItems[ i ];
                if( i >= viewData.Length )
                {
                    itemObj.gameObject.SetActive( false );
                }
                else
                {
                    itemObj.gameObject.SetActive( true );
                    itemObj.updateView( viewData[ i ] );
                }
            }
        }

        /// <summary>
        /// Switches to the browse page; viewData must be non-null since its Length sets the row
        /// count, and each row index matches its viewData entry.
        /// </summary>
        public void updateBrowseCardPools( WorkshopCardPoolItemViewData[] viewData )
        {
            _browseCardPoolsPage.SetActive( true );
            _hotCardPoolsPage.SetActive( false );

            _browseCardPoolItemList.updateList(
                                        viewData.Length,
                                        ( index, rect ) => { rect.GetComponent< WorkshopCardPoolItem >().updateView( viewData[ index ] ); },
                                        ( rect ) =>
                                        {
                                            rect.GetComponent< WorkshopCardPoolItem >().onClick += onBrowseCardPoolItemClickCallback;
                                        },
                                        ( rect ) =>
                                        {
                                            rect.GetComponent< WorkshopCardPoolItem >().onClick -= onBrowseCardPoolItemClickCallback;
                                        }
                                    );
        }

        /// <summary>
        /// Normal shows the content, Loading the spinner object and Warning the warning object; one
        /// is active for each valid state.
        /// </summary>
        public void setLoadingState( LoadingState state )
        {
            _browseContentObj.SetActive( state          == LoadingState.Normal );
            _loadingObj.SetActive( state == LoadingState.Loading );
            _warningObj.SetActive( state == LoadingState.Warning );
        }

        public void setPageText( string text ) { _pageText.text = text; }

        /// <summary>
        /// The subscriber computes paging limits and passes them in; this class does not know the
        /// page count.
        /// </summary>
        public void setPageButtonInteractable( bool prev, bool next )
        {
            _prevPageButton.interactable = prev;
            _nextPageButton.interactable = next;
        }

        /// <summary>
        /// Wires browse controls once; the dropdown reports the selected option index, and the
        /// search field reports only when editing ends, not on every keystroke.
        /// </summary>
        private void Awake_CardPoolList()
        {
            _sortBy.onValueChanged.AddListener( sort => onSortChanged?.Invoke( sort ) );

            _searchFilter.onEndEdit.AddListener( value => onSearchFilterChanged?.Invoke( value ) );

            _refreshButton.onClick.AddListener( () => onRefreshClicked?.Invoke() );
            _prevPageButton.onClick.AddListener( () => onPageButtonClicked?.Invoke( false ) );
            _nextPageButton.onClick.AddListener( () => onPageButtonClicked?.Invoke( true ) );

            _viewMineButton.onClick.AddListener( () => onViewMineClicked?.Invoke() );
            _homeButton.onClick.AddListener( () => onHomeClicked?.Invoke() );

            _uploadButton.onClick.AddListener( () => onUploadClick?.Invoke() );

            // Hot slots are fixed, so they are subscribed once here rather than through list
            // callbacks like the browse rows.
            for( int i = 0; i < _hotWorkshopCardPoolItems.Length; i++ )
            {
                _hotWorkshopCardPoolItems[i].onClick += onHotCardPoolItemClickCallback;
            }
        }

        /// <summary>
        /// The slot index equals the viewData index used in updateHotCardPools, so the subscriber
        /// can look up the clicked pool directly.
        /// </summary>
        private void onHotCardPoolItemClickCallback( WorkshopCardPoolItem item )
        {
            onHotCardPoolItemClick?.Invoke(Array.IndexOf(_hotWorkshopCardPoolItems, item));
        }

        /// <summary>
        /// indexOf maps the row back to its position, matching the viewData index it was filled
        /// from.
        /// </summary>
        private void onBrowseCardPoolItemClickCallback( WorkshopCardPoolItem item )
        {
            onBrowseCardPoolItemClick?.Invoke(_browseCardPoolItemList.indexOf(item));
        }

        public event Action< int > onSortChanged;

        public event Action< string > onSearchFilterChanged;

        public event Action onRefreshClicked;

        public event Action onViewMineClicked;

        public event Action onHomeClicked;

        public event Action< int > onHotCardPoolItemClick;

        public event Action< int > onBrowseCardPoolItemClick;

        public event Action< bool > onPageButtonClicked;

        public event Action onUploadClick;
        #endregion

        #region Comment Dialog

        /// <summary>
        /// reset is called after activation every time the dialog opens.
        /// </summary>
        public void showCommentDialog()
        {
            _commentDialogObj.SetActive( true );
            _commentDialog.reset();
        }

        public void hideCommentDialog() { _commentDialogObj.SetActive( false ); }

        /// <summary>
        /// Submitting does not hide the dialog; the subscriber must call hideCommentDialog once it
        /// has handled the comment.
        /// </summary>
        private void Awake_CommentDialog()
        {
            _commentDialog.onClose  += () => onCommentDialogClose?.Invoke();
            _commentDialog.onSubmit += ( comment, pos ) => onSubmitComment?.Invoke( comment, pos );
        }

        public event Action onCommentDialogClose;

        public event Action< string, bool > onSubmitComment;
        #endregion

        #region UploadPanel

        /// <summary>
        /// Visibility of the pool-selection list only; its content comes from
        /// setSelectingUploadPools.
        /// </summary>
        public void setSelectUploadPoolPanelVisible( bool visible ) { _selectUploadPoolObj.SetActive( visible ); }

        public void setSelectingUploadPools( DeckListItemViewData[] viewData ) { _selectUploadPoolView.update( viewData ); }

        /// <summary>
        /// Numbers are shown with ToString; the description is cleared and the agreement toggle
        /// unchecked, so each upload starts with an empty description and agreement not given.
        /// </summary>
        public void setUploadingPool( DeckListItemViewData viewData, int cardCount, int version, string dependencies )
        {
            _uploadPoolHeader.updateView( viewData );
            _uploadPoolCardCount.text         = cardCount.ToString();
            _uploadPoolVersion.text           = version.ToString();
            _uploadPoolDescInputField.text    = string.Empty;
            _uploadPoolDependencyText.text    = dependencies;
            _uploadPoolRuleAgreeToggle.isOn   = false;
        }

        public void setUploadPoolPanelVisible( bool value ) { _uploadPoolObj.SetActive( value ); }

        /// <summary>
        /// Content is supplied by the caller; this class holds no rule text.
        /// </summary>
        public void showWorkshopRule( string content )
        {
            _ruleEulaPanel.Show( content );
        }

        /// <summary>
        /// The confirm handler reads the description and agreement toggle at click time and
        /// forwards both without checking them, leaving validation to the subscriber.
        /// </summary>
        private void Awake_UploadPanel()
        {
            _selectUploadPoolView.onClickItemButton +=
                i => onUploadPanelCardPoolItemClick?.Invoke( i );

            _selectUploadPoolCloseButton.onClick.AddListener( () => onUploadPanelSelectCardPoolCloseButtonClick?.Invoke() );

            _uploadConfirmButton.onClick.AddListener(
                                                     () => onUploadPanelConfirmButtonClick?.Invoke( _uploadPoolDescInputField.text,
                                                                                                    _uploadPoolRuleAgreeToggle.isOn )
                                                    );

            _uploadCloseButton.onClick.AddListener( () => onUploadPanelCloseButtonClick?.Invoke() );

            _uploadWorkshopRuleViewButton.onClick.AddListener( () => onClickWorkshopRuleViewButton?.Invoke() );
        }

        public event Action< int > onUploadPanelCardPoolItemClick;

        public event Action onUploadPanelSelectCardPoolCloseButtonClick;

        public event Action< string, bool > onUploadPanelConfirmButtonClick;

        public event Action onUploadPanelCloseButtonClick;

        public event Action onClickWorkshopRuleViewButton;

        #endregion

        /// <summary>
        /// Each value maps to one of the four page objects toggled in setWorkshopPage.
        /// </summary>
        public enum WorkshopPage
        {
            Browse,
            CardPoolDetails,
            CardDetails,
            Loading
        }

        /// <summary>
        /// Selects the card or comments page in setCardDetailsPage and is reported by the card tab
        /// buttons.
        /// </summary>
        public enum CardDetailPage
        {
            Card,
            Comments,
        }

        /// <summary>
        /// Info maps to the cards page object in setCardPoolDetailsPage.
        /// </summary>
        public enum CardPoolDetailPage
        {
            Comments,
            Info,
        }

        /// <summary>
        /// Chooses which of the content, loading and warning objects setLoadingState shows in the
        /// browse area.
        /// </summary>
        public enum LoadingState
        {
            Normal,
            Loading,
            Warning,
        }
    }
}
