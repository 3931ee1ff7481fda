// Stand-in for the title's settings kept on the PlayFab server (the admin side): title data, catalog,
// news and the currencies a new player starts with, read from the JSON file that the environment
// variable PLAYFAB_TITLE_DATA names (empty when unset). Format:
// {"TitleData":{"key":"text" or any JSON (kept as its text)},
//  "Catalog":[{"ItemId":..,"ItemClass":..,"VirtualCurrencyPrices":{"GM":50,"RM":199},"CustomData":"text" or JSON,
//              "Consumable":{"UsageCount":1},"Bundle":{"BundledItems":[..],"BundledVirtualCurrencies":{"GM":100}}}],
//  "News":[{"NewsId":..,"Title":..,"Body":"text" or JSON,"Timestamp":"2020-01-01T00:00:00Z"}],
//  "StartingCurrency":{"GM":0,"TK":5}}
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab.AdminModels
{
    public class TitleDataFile
    {
        public Dictionary<string, string> TitleData = new Dictionary<string, string>();
        public List<CatalogItem> Catalog = new List<CatalogItem>();
        public List<TitleNewsItem> News = new List<TitleNewsItem>();
        public Dictionary<string, int> StartingCurrency = new Dictionary<string, int>();

        public static TitleDataFile Read(string path)
        {
            TitleDataFile file = new TitleDataFile();
            if (string.IsNullOrEmpty(path))
                return file;
            JObject root = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(path),
                new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            if (root["TitleData"] is JObject titleData)
                foreach (JProperty property in titleData.Properties())
                    file.TitleData[property.Name] = Text(property.Value);
            foreach (JObject item in root["Catalog"] ?? new JArray())
            {
                if (item["CustomData"] != null)
                    item["CustomData"] = Text(item["CustomData"]);
                file.Catalog.Add(item.ToObject<CatalogItem>());
            }
            foreach (JObject news in root["News"] ?? new JArray())
                file.News.Add(new TitleNewsItem
                {
                    NewsId = (string)news["NewsId"] ?? "news" + file.News.Count,
                    Title = (string)news["Title"],
                    Body = Text(news["Body"]),
                    Timestamp = news["Timestamp"]?.ToObject<DateTime>() ?? DateTime.UtcNow
                });
            if (root["StartingCurrency"] is JObject currency)
                file.StartingCurrency = currency.ToObject<Dictionary<string, int>>();
            return file;
        }

        static string Text(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
                return null;
            return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }
    }
}
