/*
 * Reads the sponsor list from a sponsor web API. Each call goes through queryAifadian, which posts
 * the user ID, the JSON query parameters and a timestamp, signed with an MD5 hash that includes
 * the API key, and decodes the reply with a MongoDB BSON-based JSON serializer into the nested
 * classes below. getSponsors asks for one page and throws NetClientException when the HTTP call
 * fails, and GetSponsors gathers every page into one array.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.Options;
using NitoriNetwork.Common;
using RestSharp;
using RestSharp.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelvoTro.Utilities
{

    public class AiFaDianAPI
    {
        private string UserID { get; }
        private string APIKey { get; }
        /// <summary>
        /// The environment variable SPONSOR_API_URL, when set, replaces the default address.
        /// </summary>
        private string BaseURL => Environment.GetEnvironmentVariable("SPONSOR_API_URL") ?? "https://afdian.net/api";
        private string OrderURL => BaseURL + "/open/query-order";
        private string SponsorURL => BaseURL + "/open/query-sponsor";
        /// <summary>
        /// One client is kept per instance, so the serializer set in the constructor applies to
        /// every call.
        /// </summary>
        private RestClient client { get; } = new RestClient();
        public AiFaDianAPI(string userID, string apiKey)
        {
            UserID = userID;
            APIKey = apiKey;
            // Decoding errors throw instead of leaving Data empty.
            client.ThrowOnDeserializationError = true;
            client.UseSerializer(() => new MongoDBJsonSerializer());
        }

        /// <summary>
        /// https://afdian.net/dashboard/api
        /// </summary>
        public void GetOrder(int page = 0, int numPerPage = 100, int[] tradeNo = null)
        {

        }

        /// <summary>
        /// https://afdian.net/dashboard/api
        /// </summary>
        /// <exception cref="NetClientException"></exception>
        private GenericResp<ItemList<SponsorItem>> getSponsors(int page = 0, int numPerPage = 100, int[]? userID = null)
        {
            // Only parameters with positive values or given IDs are sent; the IDs are joined with
            // commas, so {3, 7} becomes "3,7".
            var param = new BsonDocument();
            if (page > 0) param.Add("page", page);
            if (numPerPage > 0) param.Add("per_page", numPerPage);
            if (userID != null) param.Add("user_id", string.Join(",", userID.Select(i => i.ToString())));
            // 请求
            var resp = queryAifadian<ItemList<SponsorItem>>(this.SponsorURL, param.ToJson());
            // Only transport failures throw; the ec and em fields of a reply are not checked here.
            if (!resp.IsSuccessful) throw new NetClientException(resp.ErrorMessage, resp.StatusCode);
            return resp.Data;
        }
        /// <summary>
        /// Fetches every sponsor page with 100 per page and returns all items in page order.
        /// </summary>
        public SponsorItem[] GetSponsors()
        {
            int numPerPage = 100;
            // Page 0 is not sent, so the first request uses the server's default page.
            var firstPage = getSponsors(0, numPerPage);
            // 初始化列表
            List<SponsorItem> list = new List<SponsorItem>();
            list.AddRange(firstPage.Result.List);
            // 循环请求所有分页
            for ( int page = 1; page < firstPage.Result.TotalPage; page++)
            {
                // The loop index runs from 1 to TotalPage minus 1 and requests page+1, so with
                // TotalPage 3 pages 2 and 3 follow the first.
                var resp = getSponsors(page + 1, numPerPage);
                list.AddRange(resp.Result.List);
            }
            return list.ToArray();
        }
        /// <summary>
        /// Posts user_id, params, ts and sign as form parameters and returns the raw response with
        /// the decoded body.
        /// </summary>
        private IRestResponse<GenericResp<T>> queryAifadian<T>(string url, string param)
        {
            var request = new RestRequest(url, Method.POST);
            request.AddParameter("user_id", UserID);
            request.AddParameter("params", param);
            var ts = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            request.AddParameter("ts", ts);
            // The signed string is the key followed by each parameter name and value in the order
            // params, ts, user_id; the sign is its MD5 digest as lowercase hex.
            var signStr = APIKey + "params" + param + "ts" + ts + "user_id" + UserID;
            var md5 = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(signStr));
            var sign = string.Concat(md5.Select(b => b.ToString("x2")).ToArray());
            request.AddParameter("sign", sign);
            return client.Post<GenericResp<T>>(request);
        }
        /// <summary>
        /// Common reply envelope: error code, message and payload.
        /// </summary>
        [Serializable]
        [BsonIgnoreExtraElements]
        private class GenericResp<T>
        {
            [BsonElement("ec")]
            public int ErrorCode { get; set; }
            [BsonElement("em")]
            public string Message { get; set; }
            [BsonElement("data")]
            public T Result { get; set; }
        }
        /// <summary>
        /// One page of results with the total count and page count.
        /// </summary>
        [Serializable]
        [BsonIgnoreExtraElements]
        private class ItemList<T>
        {
            [BsonElement("total_count")]
            public int TotalCount { get; set; }
            [BsonElement("total_page")]
            public int TotalPage { get; set; }
            [BsonElement("list")]
            public T[] List { get; set; }
        }
        [Serializable]
        [BsonIgnoreExtraElements]
        public class SponsorItem
        {
            [BsonElement("sponsor_plans")]
            public Plan[] Plans { get; set; }
            [BsonElement("current_plan")]
            public Plan CurrentPlan { get; set; }
            /// <summary>
            /// Total paid amount as a decimal string, parsed by callers.
            /// </summary>
            [BsonElement("all_sum_amount")]
            public string AllSumAmount { get; set; }
            /// <summary>
            /// Payment times as Unix seconds.
            /// </summary>
            [BsonElement("first_pay_time")]
            public int FirstPayTime { get; set; }
            [BsonElement("last_pay_time")]
            public int LastPayTime { get; set; }
            [BsonElement("user")]
            public User User { get; set; }
        }

        [Serializable]
        [BsonIgnoreExtraElements]
        public class Plan
        {

        }

        [Serializable]
        [BsonIgnoreExtraElements]
        public class User
        {
            [BsonElement("user_id")]
            public string UserID { get; set; }
            [BsonElement("name")]
            public string Name { get; set; }
            [BsonElement("avatar")]
            public string Avatar { get; set; }
        }
    }
}
