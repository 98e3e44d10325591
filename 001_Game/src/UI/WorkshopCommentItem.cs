/*
 * Shows one workshop comment's author, text and rating marker.
 */
using TMPro;
using UnityEngine;

namespace UI
{
    public class WorkshopCommentItem : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI usernameText;
        [SerializeField] private TextMeshProUGUI comment;
        [SerializeField] private GameObject positiveRating;
        [SerializeField] private GameObject negativeRating;
        
        public void updateComment(WorkshopCommentViewData viewData)
        {
            usernameText.text = viewData.userName;
            comment.text = viewData.comment;
            // A rating of 1 shows the positive marker and -1 the negative one. Any other value,
            // such as 0, shows neither.
            positiveRating.SetActive(viewData.rating == 1);
            negativeRating.SetActive(viewData.rating == -1);
        }
    }
}
