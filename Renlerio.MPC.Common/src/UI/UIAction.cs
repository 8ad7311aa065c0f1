/*
 * Action objects that Json.NET serializes with a "type" string and, in the generic form, an added
 * "payload" value of any type.
 */
using Newtonsoft.Json;
using System;


namespace Renlerio.MPC.Common.UI
{

    public class UIAction : IUIAction
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        public UIAction()
        {
        }

        public UIAction(string type)
        {
            // Only this constructor rejects a null type. The parameterless constructor leaves Type
            // null until something assigns it.
            Type = type ?? throw new ArgumentNullException(nameof(type));
        }

    }


    public class UIAction<TPayload> :  UIAction, IUIAction<TPayload>
    {
        [JsonProperty("payload")]
        public TPayload Payload { get; set; }

        public UIAction()
        {
        }

        public UIAction(string type, TPayload payload) : base(type)
        {
            Payload = payload;
        }
    }

}
