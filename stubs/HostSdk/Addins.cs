// Stand-in for the host's SDK (MemoQ.Addins.Common.*), written from the plug-in's calls only: the
// host program is not available here. Not the vendor's code.
using System.Text.RegularExpressions;
using System.Web;
using MemoQ.Addins.Common.DataStructures;

namespace MemoQ.Addins.Common.Framework
{
    public interface IModuleEnvironment { }

    public interface IModule
    {
        bool IsActivated { get; }
        void Cleanup();
        void Initialize(IModuleEnvironment env);
    }
}

namespace MemoQ.Addins.Common.DataStructures
{
    /// <summary>A segment's text and its inline tags, which this stand-in only carries along.</summary>
    public class Segment
    {
        public string PlainText { get; private set; }
        public object[] ITags { get; private set; }

        internal Segment(string plainText, object[] iTags)
        {
            PlainText = plainText;
            ITags = iTags ?? new object[0];
        }
    }

    public static class SegmentBuilder
    {
        public static Segment CreateFromTrimmedStringAndITags(string text, object[] iTags)
        {
            return new Segment(text, iTags);
        }
    }
}

namespace MemoQ.Addins.Common.Utils
{
    public static class SegmentHtmlConverter
    {
        public static string ConvertSegment2Html(Segment segment, bool includeFormatting, bool includeTags)
        {
            return HttpUtility.HtmlEncode(segment.PlainText);
        }

        public static Segment ConvertHtml2Segment(string html, object[] iTags)
        {
            return SegmentBuilder.CreateFromTrimmedStringAndITags(HttpUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", "")), iTags);
        }
    }
}

// Namespaces only named in usings of the plug-in.
namespace MemoQ.Addins.Common.ServerInterfaces { internal class Placeholder { } }
namespace MemoQ.Addins.Common.ControlFramework { internal class Placeholder { } }
namespace MemoQ.Addins.Common.Localization { internal class Placeholder { } }
