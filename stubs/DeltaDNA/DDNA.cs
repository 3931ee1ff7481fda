// Stand-in for the DeltaDNA analytics SDK (DeltaDNA): nothing is sent; each recorded event is
// written to the console as JSON.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DeltaDNA
{
    public static class Logger
    {
        public enum Level { DEBUG, INFO, WARNING, ERROR }
    }

    public class Params
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Params AddParam(string key, object value)
        {
            values[key] = value is Params p ? p.values : value;
            return this;
        }
    }

    public class GameEvent : Params
    {
        public GameEvent(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public new GameEvent AddParam(string key, object value)
        {
            base.AddParam(key, value);
            return this;
        }
    }

    public class Product : Params
    {
        public Product SetRealCurrency(string type, int amount)
        {
            AddParam("realCurrency", new Dictionary<string, object> { { "realCurrencyType", type }, { "realCurrencyAmount", amount } });
            return this;
        }

        public Product AddVirtualCurrency(string name, string type, int amount)
        {
            return AddToList("virtualCurrencies", "virtualCurrency", new Dictionary<string, object> { { "virtualCurrencyName", name }, { "virtualCurrencyType", type }, { "virtualCurrencyAmount", amount } });
        }

        public Product AddItem(string name, string type, int amount)
        {
            return AddToList("items", "item", new Dictionary<string, object> { { "itemName", name }, { "itemType", type }, { "itemAmount", amount } });
        }

        Product AddToList(string listKey, string entryKey, Dictionary<string, object> entry)
        {
            if (!values.ContainsKey(listKey))
                values[listKey] = new List<object>();
            ((List<object>)values[listKey]).Add(new Dictionary<string, object> { { entryKey, entry } });
            return this;
        }
    }

    public class DDNA
    {
        public static DDNA Instance { get; } = new DDNA();

        public string ClientVersion { get; set; }
        public bool HasStarted { get; private set; }

        /// <summary>
        /// The level is ignored in this stub, whereas the DeltaDNA SDK uses it to set how much it
        /// logs.
        /// </summary>
        public void SetLoggingLevel(Logger.Level level)
        {
        }

        /// <summary>
        /// The environment key and both URLs are ignored in this stub, which only marks itself
        /// started; the DeltaDNA SDK uses them to reach its collect and engage services.
        /// </summary>
        public void StartSDK(string envKey, string collectUrl, string engageUrl)
        {
            HasStarted = true;
            Console.WriteLine("DDNA started (client version " + ClientVersion + "); events are logged, not sent");
        }

        public void RecordEvent(GameEvent gameEvent)
        {
            Console.WriteLine("DDNA event " + gameEvent.Name + " " + JsonConvert.SerializeObject(gameEvent.values));
        }
    }
}
