/*
 * Nested enums grouped under one class, so callers name them through it, for example
 * Enums.SequenceType.Loop as AnimationService does. Most members take implicit values that count
 * up from 0, so reordering members changes their numbers.
 */
using System;

namespace JalnoTec.Core
{
    public class Enums
    {
        public enum SequenceType
        {
            /// <summary>
            /// Loop and Action are the two values the AnimationService factory methods preset on a
            /// new sequence model.
            /// </summary>
            Loop,
            Action
        }

        /// <summary>
        /// Serialization format.
        /// </summary>
        public enum SerializationFormat
        {
            Custom,
            Json,
            Xml,
            ProtoBuffer,
            Binary
        }

        public enum RateAppView
        {
            /// <summary>
            /// The first member is pinned at 1000 and the rest follow, so RateAppViewButtonTagNo is
            /// 1001, Close 1002, Email 1003 and Facebook 1004.
            /// </summary>
            RateAppViewButtonTagRateNow = 1000,
            RateAppViewButtonTagNo,
            RateAppViewButtonTagClose,
            RateAppViewButtonTagEmail,
            RateAppViewButtonTagFacebook
        }

        public enum PhoneModel
        {
            /// <summary>
            /// Being first, MODEL_UNKNOWN is 0 and is also the default value of an unassigned
            /// PhoneModel.
            /// </summary>
            MODEL_UNKNOWN,
            MODEL_IPHONE_SIMULATOR,
            MODEL_IPAD_SIMULATOR,
            MODEL_IPOD_TOUCH_GEN1,
            MODEL_IPOD_TOUCH_GEN2,
            MODEL_IPOD_TOUCH_GEN3,
            MODEL_IPOD_TOUCH_GEN4,
            MODEL_IPOD_TOUCH_GEN5,
            MODEL_IPHONE,
            MODEL_IPHONE_3G,
            MODEL_IPHONE_3GS,
            MODEL_IPHONE_4,
            MODEL_IPHONE_4S,
            MODEL_IPHONE_5,
            MODEL_IPAD_GEN1,
            MODEL_IPAD_GEN2,
            MODEL_IPAD_GEN3
        }

        public enum PushMessageType
        {
            TakeMyMed,
            NewInboxMessage
        }

        public enum DeviceType
        {
            /// <summary>
            /// Apple is 0, so an unassigned DeviceType reads as Apple, not as Unknown.
            /// </summary>
            Apple,
            Android,
            Blackberry,
            Emulator,
            Browser,
            Unknown,
            Mobile
        }

        public enum NetworkState
        {
            /// <summary>
            /// Unknown is 0, so an unassigned NetworkState starts out as Unknown.
            /// </summary>
            Unknown,
            ConnectedWifi,
            ConnectedData,
            Disconnected
        }

        public enum NetworkStatus
        {
            NotReachable,
            ReachableViaWiFi,
            ReachableViaWWAN
        }


        public enum WebViewContentType
        {
            Internet = 0,
            StringData = 1,
            LocalFile = 2
        }
    }
}
