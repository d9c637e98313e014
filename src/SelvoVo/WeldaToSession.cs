/*
 * Translates memoQ segments for one language pair by turning each into plain text or HTML, sending
 * them in groups to the engine named in the settings, and rebuilding target segments from the
 * returned text. The single-segment method handles text that is empty after tag stripping by
 * itself and hands everything else to the array overload. The array overload tags each input with
 * its index, so results are matched back by that index and not by their position in the reply.
 * Failures are reported through the Exception property of TranslationResult objects instead of
 * being thrown to memoQ.
 */
using System;
using System.Collections.Generic;

using MemoQ.MTInterfaces;
using MemoQ.Addins.Common.DataStructures;

using System.Web.Script.Serialization;
using MemoQ.Addins.Common.Utils;
using DemoMTPlugin;

namespace SelvoVo
{
    /// <summary>
    /// Translates requests using the configured machine translation service.
    /// </summary>
    public class WeldaToSession : ISession, IDisposable
    {

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public WeldaToSession(string srcLangCode, string trgLangCode, WeldaToOptions options)
        {
            // The array overload checks these codes and returns an array of nulls when either one
            // is an empty string.
            this.srcLangCode = srcLangCode;
            this.trgLangCode = trgLangCode;
            this.options = options;


        }
        #endregion

        #region ISession interface implementation
        /// <summary>
        /// Performs a translation for actual content and metadata in the Segment objects
        /// </summary>
        /// <param name="segment">actual content and metadata</param>
        /// <returns></returns>
        public TranslationResult TranslateCorrectSegment(
            Segment segm, Segment tmSource, Segment tmTarget)
        {
            // This default is what the method returns when the array overload leaves slot 0 null,
            // for example when a language code is empty.
            var translationResult = new TranslationResult();
            try
            {
                string src = this.createTextFromSegment(segm, this.options.GeneralSettings.FormattingAndTagUsage);
                // A segment such as one made only of tags or spaces makes no service call. It gets
                // an empty translation built from the source segment's ITags.
                if (Common.stripTags(src).Trim() != "")
                {
                    // Other text goes to the configured service through the batch overload.
                    translationResult = TranslateCorrectSegment(new[] { segm }, new[] { tmSource }, new[] { tmTarget })[0] ?? translationResult;
                }
                else
                {
                    translationResult.Translation = createSegmentFromResult(segm, "", options.GeneralSettings.FormattingAndTagUsage);
                }
            }
            catch (Exception ex)
            {
                // The array overload catches its own errors, so this catch covers failures in text
                // conversion, tag stripping or indexing. The message fills both MTException text
                // fields.
                translationResult.Exception = new MTException(ex.Message, ex.Message, null);
                return translationResult;
            }

            return translationResult;
        }

        /// <summary>
        /// Performs a translation for actual content and metadata in the Segment objects
        /// </summary>
        /// <param name="segm">actual content and metadata</param>
        /// <returns></returns>
        public TranslationResult[] TranslateCorrectSegment(
            Segment[] segs, Segment[] tmSources, Segment[] tmTargets)
        {
            // Each slot stays null until a reply row carries its index.
            var translationResult = new TranslationResult[segs.Length];
            if (this.srcLangCode != "" && this.trgLangCode != "")
            {
                try
                {
                    List<List<string>> inputList = new List<List<string>>();
                    for (int i = 0; i < segs.Length; i++)
                    {
                        string src = this.createTextFromSegment(segs[i], this.options.GeneralSettings.FormattingAndTagUsage);
                        List<string> single = new List<string>();
                        // Each row is [index as string, source text, empty placeholder]. The loop
                        // below reads the index from position 0 and the translation from position
                        // 2 of each returned row.
                        single.Add(i.ToString());
                        single.Add(src);
                        single.Add("");
                        inputList.Add(single);
                    }
                    if (inputList.Count > 0)
                    {
                        // divide array into batches in order to reduce data size to avoid API timeout
                        List<List<List<string>>> dividedLists = Common.splitList(inputList, 10);
                        // The groups are sent one after another, and each waits for its reply
                        // before the next is sent.
                        for (int j = 0; j < dividedLists.Count; j++)
                        {
                            List<List<string>> innerInputList = new List<List<string>>();
                            // If Engine matches none of the three branches, innerInputList stays
                            // empty and that group's slots remain null.
                            if (options.GeneralSettings.Engine == EngineName.Aloe)
                            {
                                var task = Common.mt_Aloe(dividedLists[j], srcLangCode, trgLangCode, options.GeneralSettings.Organization);
                                // Wait blocks the calling thread until the reply arrives. A
                                // faulted task throws AggregateException here, which the catch
                                // below turns into per-segment errors.
                                task.Wait();
                                innerInputList = task.Result;
                            }
                            else if (options.GeneralSettings.Engine == EngineName.Baidu)
                            {

                                var task = Common.mt_Baidu(dividedLists[j], srcLangCode, trgLangCode, options.SecureSettings.Baidu_APP_ID, options.SecureSettings.Baidu_SECRET_KEY);
                                task.Wait();
                                innerInputList = task.Result;
                            }
                            else if (options.GeneralSettings.Engine == EngineName.Tencent)
                            {

                                var task = Common.mt_Tencent(dividedLists[j], srcLangCode, trgLangCode, options.SecureSettings.TENCENT_APP_ID, options.SecureSettings.TENCENT_SECRET_ID, options.SecureSettings.TENCENT_SECRET_KEY);
                                task.Wait();
                                innerInputList = task.Result;
                            }
                            if (innerInputList.Count > 0)
                            {
                                for (int z = 0; z < innerInputList.Count; z++)
                                {
                                    // For example, a returned row ["3", src, "Hallo"] fills
                                    // translationResult[3]. An index that does not parse, or that
                                    // falls outside segs, throws and sends control to the catch.
                                    int segIndex = Int32.Parse(innerInputList[z][0]);
                                    string translatedText = innerInputList[z][2];
                                    var result = new TranslationResult();
                                    result.Translation = createSegmentFromResult(segs[segIndex], translatedText, this.options.GeneralSettings.FormattingAndTagUsage);
                                    translationResult[segIndex] = result;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // One failure marks every slot with the same exception. Slots already filled
                    // from earlier groups keep their Translation but also carry the error.
                    for (int k = 0; k < translationResult.Length; k++)
                    {
                        if (translationResult[k] == null)
                            translationResult[k] = new TranslationResult();
                        translationResult[k].Exception = new MTException(ex.Message, ex.Message, ex);
                    }
                }
            }

            return translationResult;
        }

        #endregion

        #region Conversion
        /// <summary>
        /// Plaintext sends segment.PlainText. Every other option sends HTML, and
        /// createSegmentFromResult must read the reply in the same form.
        /// </summary>
        private string createTextFromSegment(Segment segment, FormattingAndTagsUsageOption formattingAndTagOption)
        {
            switch (formattingAndTagOption)
            {
                case FormattingAndTagsUsageOption.Plaintext: return segment.PlainText;
                default: return SegmentHtmlConverter.ConvertSegment2Html(segment, true, true);
            }
        }

        /// <summary>
        /// The original segment's ITags are passed in both branches, so the tags in the translated
        /// text can be rebuilt against the source's inline tags.
        /// </summary>
        private static Segment createSegmentFromResult(
            Segment originalSegment,
            string translatedText,
            FormattingAndTagsUsageOption formattingAndTagUsage)
        {
            if (formattingAndTagUsage == FormattingAndTagsUsageOption.Plaintext)
            {
                return SegmentBuilder.CreateFromTrimmedStringAndITags(translatedText, originalSegment.ITags);
            }
            else
                return SegmentHtmlConverter.ConvertHtml2Segment(translatedText, originalSegment.ITags);
        }

        #endregion

        #region IDisposable
        public void Dispose()
        {

        }
        #endregion

        /// <summary>
        /// These are set only in the constructor and are shared by both TranslateCorrectSegment
        /// overloads.
        /// </summary>
        private readonly string srcLangCode;
        private readonly string trgLangCode;
        private readonly WeldaToOptions options;
    }
}
