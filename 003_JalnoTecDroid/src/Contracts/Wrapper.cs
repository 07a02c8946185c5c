// The app's wrapper of a single value sent to the page, as {"value": ...}.
using Newtonsoft.Json;

namespace JalnoTec.Droid.Contracts
{
    public class Wrapper<T>
    {
        [JsonProperty("value")]
        public T Value { get; set; }

        public Wrapper(T value)
        {
            Value = value;
        }
    }
}
