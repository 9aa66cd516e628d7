/*
 * Unit tests that turn message bodies into chat rows, with no connection involved. Each body
 * starts with a type prefix and an underscore. MessageHandle.GetChatItem and GetWorkLogItem are
 * expected to split the prefix off as ChatType, read JSON payloads for media kinds, take the
 * sender from the from address, and return null for an unknown or missing prefix. Msg builds the
 * incoming message that each test feeds in.
 */
using System.Collections.Generic;
using agsXMPP.LansaRen;
using agsXMPP.protocol.client;
using Xunit;

namespace agsXMPP.Tests
{
    public class ChatRowTests
    {
        /// <summary>
        /// Builds a message with a chat type and a default sender that has a resource, so each test
        /// varies only the body, type or sender.
        /// </summary>
        private static Message Msg(string body, MessageType type = MessageType.chat, string from = "bob@localhost/pc")
        {
            Message m = new Message();
            m.Type = type;
            m.From = from;
            m.Body = body;
            return m;
        }

        [Fact]
        public void MessageRowKeepsTextSenderAndSendTime()
        {
            Message m = Msg("MESSAGE_hello_world");
            m.SetTag("sendtime", "2026-01-02 03:04:05");
            MedChatItem item = MessageHandle.GetChatItem(ChatDirection.IN, m);
            // Only the prefix before the first underscore is removed: MESSAGE_hello_world gives
            // type MESSAGE and body hello_world, so later underscores stay in the text.
            Assert.Equal("MESSAGE", item.ChatType);
            Assert.Equal("hello_world", item.MessageBody);
            Assert.Equal("2026-01-02 03:04:05", item.MsgSendTime);
            // The sender user is expected to be the user part of the from address, and the bare
            // JID drops the pc resource.
            Assert.Equal("bob", item.MessageFromUser);
            Assert.Equal("bob@localhost", item.MessgaeFromJidBare);
        }

        [Fact]
        public void MediaRowsReadTheirJson()
        {
            MedChatItem photo = MessageHandle.GetChatItem(ChatDirection.IN, Msg("PHOTO_{\"url\":\"/a/b.jpg\",\"SuffixName\":\".jpg\"}"));
            // For a photo, the expected body is the url with .small inserted before the suffix, so
            // /a/b.jpg with suffix .jpg becomes /a/b.small.jpg. The file name is a fixed
            // placeholder text.
            Assert.Equal("/a/b.small.jpg", photo.MessageBody);
            Assert.Equal("[图片]", photo.FileName);

            MedChatItem file = MessageHandle.GetChatItem(ChatDirection.IN, Msg("FILE_{\"name\":\"r.pdf\",\"url\":\"/f/r.pdf\"}"));
            Assert.Equal("r.pdf", file.MessageBody);
            Assert.Equal("/f/r.pdf", file.MsgUrl);

            MedChatItem video = MessageHandle.GetChatItem(ChatDirection.IN, Msg("VIDEO_{\"name\":\"v.mp4\",\"url\":\"/v.mp4\"}"));
            Assert.Equal("VIDEO", video.ChatType);
            Assert.Equal("/v.mp4", video.MsgUrl);

            MedChatItem teaching = MessageHandle.GetChatItem(ChatDirection.IN, Msg("RegionalTeaching_{\"name\":\"A\",\"description\":\"B\",\"url\":\"/t\"}"));
            Assert.Equal("A:B", teaching.MessageBody);

            // A report row shows only a fixed text; the payload 42 is dropped.
            Assert.Equal("获取报告", MessageHandle.GetChatItem(ChatDirection.IN, Msg("REPORT_42")).MessageBody);
        }

        [Fact]
        public void BadPhotoJsonFallsBackToTheRawBody()
        {
            // When the JSON after PHOTO_ does not parse, the row keeps the raw text after the
            // prefix instead of failing.
            MedChatItem photo = MessageHandle.GetChatItem(ChatDirection.IN, Msg("PHOTO_not json"));
            Assert.Equal("not json", photo.MessageBody);
        }

        [Fact]
        public void GroupchatRowNamesTheSenderByNickname()
        {
            // In groupchat, the from address is room/nick, where the nick is itself a bare JID.
            // The expected sender user is the user part of that nick, and MessageFromResource
            // holds the room's bare address.
            Message m = Msg("URL_http://x", MessageType.groupchat, "room@conference.localhost/alice@localhost");
            MedChatItem item = MessageHandle.GetChatItem(ChatDirection.IN, m);
            Assert.Equal("alice", item.MessageFromUser);
            Assert.Equal("room@conference.localhost", item.MessageFromResource);
            Assert.Equal(MessageType.groupchat, item.TalkType);
            // A room message without a resource still gives a row, with the room as its source.
            MedChatItem fromRoom = MessageHandle.GetChatItem(ChatDirection.IN, Msg("MESSAGE_room notice", MessageType.groupchat, "room@conference.localhost"));
            Assert.Equal("room notice", fromRoom.MessageBody);
            Assert.Equal("room@conference.localhost", fromRoom.MessageFromResource);
        }

        [Fact]
        public void UnknownOrMissingPrefixGivesNoRow()
        {
            // A prefix outside the known set, a body with no underscore, and a FILE work-log body
            // whose JSON has no fields each give null.
            Assert.Null(MessageHandle.GetChatItem(ChatDirection.IN, Msg("NOPE_x")));
            Assert.Null(MessageHandle.GetChatItem(ChatDirection.IN, Msg("plain text")));
            Assert.Null(MessageHandle.GetWorkLogItem("FILE_{}", "t"));
        }

        [Fact]
        public void WorkLogSoundRowCarriesItsDuration()
        {
            MedChatItem item = MessageHandle.GetWorkLogItem("SOUND_{\"url\":\"/s.amr\",\"TimeLong\":12}", "2026-01-02 03:04:05");
            Assert.Equal("/s.amr", item.MsgUrl);
            // The expected duration text is TimeLong followed by a double-prime sign, so 12
            // becomes 12″.
            Assert.Equal("12″", item.TimeLong);
            Assert.Equal("2026-01-02 03:04:05", item.MsgSendTime);
        }

        [Fact]
        public void RowNotifiesOnlyRealChanges()
        {
            MedChatItem item = MessageHandle.GetWorkLogItem("MESSAGE_hi", null);
            List<string> changed = new List<string>();
            item.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // Setting the same value twice raises PropertyChanged only once, and
            // ChangeMedMessageType is expected to change ChatType without raising the event. That
            // is why exactly two names are recorded.
            item.MsgSendTimeIsShow = true;
            item.MsgSendTimeIsShow = true;
            item.Sound = "ding";
            item.ChangeMedMessageType(MedMessageType.URL);
            Assert.Equal(new[] { "MsgSendTimeIsShow", "Sound" }, changed);
            Assert.Equal("URL", item.ChatType);
        }
    }
}
