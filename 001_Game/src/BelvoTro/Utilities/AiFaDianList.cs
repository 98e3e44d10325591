/*
 * Asset that keeps sponsor names ordered by total amount, plus the time of the last refresh;
 * UpdateInfo fetches all sponsors through AiFaDianAPI and rewrites both.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
namespace BelvoTro.Utilities
{
    [CreateAssetMenu(fileName ="AiFaDian.asset", menuName = "Custom/爱发电")]
    public class AiFaDianList:ScriptableObject
    {
        [SerializeField]
        private string[] sponsorList = new string[] { };
        /// <summary>
        /// Unix seconds of the last refresh, shown as local time by UpdateTime.
        /// </summary>
        [SerializeField]
        long updateTime;
        public string[] SponsorList => sponsorList;
        public System.DateTime UpdateTime => DateTimeOffset.FromUnixTimeSeconds(updateTime).LocalDateTime;
        public void UpdateInfo(string userID, string apiKey)
        {
            var client = new AiFaDianAPI(userID, apiKey);
            var sponsorsList = client.GetSponsors();
            // 获取列表
            var list = new System.Collections.Generic.List<(string name, int yuan, int firstPayTime)>();
            foreach(var sponsors in sponsorsList)
            {
                // Invariant culture parses "12.50" the same on any locale, and the stored value is
                // that times 100, truncated: 1250.
                var amount = float.Parse(sponsors.AllSumAmount, CultureInfo.InvariantCulture);
                list.Add((sponsors.User.Name, (int) (amount * 100), sponsors.FirstPayTime));
            }
            // Larger totals come first, and equal totals are ordered by earlier first payment.
            list.Sort((a, b) => a.yuan >= b.yuan ? (a.yuan==b.yuan? a.firstPayTime.CompareTo(b.firstPayTime) :-1) : 1);
            sponsorList = list.Select(x => x.name).ToArray();
            updateTime = DateTimeOffset.Now.ToUnixTimeSeconds();
        }
    }
}
