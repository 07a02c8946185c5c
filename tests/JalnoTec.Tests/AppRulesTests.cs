// Rules of the app's own helpers that need no running app: colours (white and black too), push
// payloads, wheel item texts, the page's object text and XML unescaping.
using JalnoTec.Droid.Controls;
using JalnoTec.Droid.Kankan.Wheel.Widget.Adapters;
using JalnoTec.Droid.Utils;
using Xunit;
using static JalnoTec.Core.Enums;

namespace JalnoTec.Tests
{
    public class AppRulesTests
    {
        [Fact]
        public void Colours_darken_and_lighten_by_lightness_points_up_to_white()
        {
            // Red sits at 50% lightness. Darkening by 10 points gives 40% (CC0000), lightening
            // gives 60% (FF3333), and 100 points is capped at white. White (100%) darkened by 12
            // points is 88%: 0.88 × 255 ≈ 224, which is E0.
            Assert.Equal(unchecked((int)0xFFCC0000), ColorUtil.Darken(unchecked((int)0xFFFF0000), 10));
            Assert.Equal(unchecked((int)0xFFFF3333), ColorUtil.lighten(unchecked((int)0xFFFF0000), 10));
            Assert.Equal(unchecked((int)0xFFFFFFFF), ColorUtil.lighten(unchecked((int)0xFFFF0000), 100));
            Assert.Equal(unchecked((int)0xFFE0E0E0), ColorUtil.Darken(unchecked((int)0xFFFFFFFF), 12));
        }

        [Fact]
        public void Push_payload_gives_its_fields_and_inbox_id_or_nothing_for_an_unknown_type()
        {
            var full = PushMessage.GenerateFromPayload("7||||||NewInboxMessage||||||ticker||||||one||||||two||||||42");
            Assert.Equal(("7", PushMessageType.NewInboxMessage, "ticker", "one", "two", "42"),
                (full.ID, full.type, full.Ticker, full.Line1, full.Line2, full.InboxMessageID));
            // A payload with no sixth field gets "-1" as its inbox message ID.
            Assert.Equal("-1", PushMessage.GenerateFromPayload("7||||||TakeMyMed||||||t||||||a||||||b").InboxMessageID);
            Assert.Null(PushMessage.GenerateFromPayload("7||||||Unknown||||||t||||||a||||||b"));
            // A type that is not in the enum, or too few fields, gives null rather than a partial
            // message.
            Assert.Null(PushMessage.GenerateFromPayload("7||||||NewInboxMessage||||||t"));
        }

        [Fact]
        public void Wheel_items_are_the_formatted_values_and_nothing_out_of_range()
        {
            // The range 5 to 7 includes both ends, so it has 3 items. Item 1 is 6, shown through
            // "{0:00}" as "06". Index 3 is one past the end.
            var numbers = new NumericWheelAdapter(null, 5, 7, "{0:00}");
            Assert.Equal(3, numbers.GetItemsCount());
            Assert.Equal("06", numbers.GetItemText(1).ToString());
            Assert.Null(numbers.GetItemText(3));
            var words = new ArrayWheelAdapter<string>(null, new[] { "AM", "PM" });
            Assert.Equal("PM", words.GetItemText(1).ToString());
            Assert.Null(words.GetItemText(-1));
        }

        [Fact]
        public void Objects_become_the_page_text_with_nested_objects_and_arrays()
        {
            // Keys are single-quoted and followed by ": ". Members are joined by "," with no
            // space, and null is written bare.
            var text = Utilities.ConvertObjectToString(new { kind = "x", count = 3, items = new object[] { new { b = "y" }, new { b = "z" } }, none = (string)null });
            Assert.Equal("{'kind': 'x','count': 3,'items': [{'b': 'y'},{'b': 'z'}],'none': null}", text);
            // A long prints like an int, and a bool prints in lower case.
            Assert.Equal("{'names': ['a','b'],'on': true,'size': 5}", Utilities.ConvertObjectToString(new { names = new[] { "a", "b" }, on = true, size = 5L }));
        }

        [Fact]
        public void Xml_entities_are_unescaped_once()
        {
            // "&amp;lt;" becomes "&lt;" and not "<", so only one pass is made over the text.
            Assert.Equal("<a href=\"x\">&lt;'", Utilities.UnescapeXML("&lt;a href=&quot;x&quot;&gt;&amp;lt;&apos;"));
        }
    }
}
