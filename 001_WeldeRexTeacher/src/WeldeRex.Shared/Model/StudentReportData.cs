/*
 * Carries one student's report figures from JSON and shapes them for display. Rates are whole
 * percentages, the Text properties add a percent sign, and each Source property builds a two-item
 * list of the rate and its remainder to 100. NullValueHandling.Ignore means a JSON null leaves a
 * property at its default, so ints stay 0 and strings stay empty rather than null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using NullValueHandling = Newtonsoft.Json.NullValueHandling;

namespace WeldeRex.Shared.Model
{
    public class StudentReportData
    {
        /// <summary>
        /// On output an int is never null, so this setting only matters on input, where a JSON null
        /// leaves the value at 0.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int Points { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int Medals { get; set; }

        /// <summary>
        /// The JSON names differ from the property names, for example complete for CompleteRate.
        /// </summary>
        [JsonProperty(PropertyName = "complete", NullValueHandling = NullValueHandling.Ignore)]
        public int CompleteRate { get; set; }

        [JsonProperty(PropertyName = "correct", NullValueHandling = NullValueHandling.Ignore)]
        public int CorrectRate { get; set; }

        [JsonProperty(PropertyName = "correct_word", NullValueHandling = NullValueHandling.Ignore)]
        public int CorrectWordRate { get; set; }

        [JsonProperty(PropertyName = "correct_grammar", NullValueHandling = NullValueHandling.Ignore)]
        public int CorrectGrammarRate { get; set; }

        [JsonProperty(PropertyName = "ebook", NullValueHandling = NullValueHandling.Ignore)]
        public int EbookCount { get; set; }

        [JsonProperty(PropertyName = "mistake", NullValueHandling = NullValueHandling.Ignore)]
        public int MistakeCompleteRate { get; set; }

        [JsonProperty(PropertyName = "dictation", NullValueHandling = NullValueHandling.Ignore)]
        public int DicationCount { get; set; }

        /// <summary>
        /// Starts as an empty string, and because nulls are ignored a JSON null keeps it empty, so
        /// bindings never receive null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Grade { get; set; } = string.Empty;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "recommend_unit")]
        public string RecommendUnit { get; set; } = string.Empty;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "recommend_label")]
        public string RecommendLabel { get; set; } = string.Empty;

        [JsonIgnore]
        public string CompleteRateText
        {
            // Turns the rate into text with a percent sign, for example 75 gives "75%".
            get => (CompleteRate.ToString() + "%");
        }

        [JsonIgnore]
        public string CorrectRateText
        {
            get => (CorrectRate.ToString() + "%");
        }

        [JsonIgnore]
        public string CorrectWordRateText
        {
            get => (CorrectWordRate.ToString() + "%");
        }

        [JsonIgnore]
        public string CorrectGrammarRateText
        {
            get => (CorrectGrammarRate.ToString() + "%");
        }

        /// <summary>
        /// These are caches for the Source lists, filled on first read and never cleared.
        /// </summary>
        private List<KeyValueItem> _completeSource;
        private List<KeyValueItem> _correctSource;
        private List<KeyValueItem> _correctWordSource;
        private List<KeyValueItem> _correctGrammarSource;

        [JsonIgnore]
        public List<KeyValueItem> CompleteSource
        {
            get
            {
                // Built only once, so a CompleteRate changed after the first read is not reflected
                // in the list.
                if (_completeSource == null)
                {
                    // For a rate of 75 the list holds (75, "75%") and (25, "25%"). A rate above
                    // 100 gives a negative remainder, for example 120 gives -20.
                    _completeSource = new List<KeyValueItem>()
                {
                    new KeyValueItem(CompleteRate, CompleteRateText),
                    new KeyValueItem(100 - CompleteRate, (100 - CompleteRate).ToString() + "%")
                };
                }
                return _completeSource;
            }
        }

        [JsonIgnore]
        public List<KeyValueItem> CorrectSource
        {
            get
            {
                if (_correctSource == null)
                {
                    // Pairs CorrectRate with 100 minus it, cached the same way as CompleteSource.
                    _correctSource = new List<KeyValueItem>()
                {
                    new KeyValueItem(CorrectRate, CorrectRateText),
                    new KeyValueItem(100 - CorrectRate, (100 - CorrectRate).ToString() + "%")
                };
                }
                return _correctSource;
            }
        }

        [JsonIgnore]
        public List<KeyValueItem> CorrectWordSource
        {
            get
            {
                if (_correctWordSource == null)
                {
                    // For a CorrectWordRate of 60 this gives (60, "60%") and (40, "40%").
                    _correctWordSource = new List<KeyValueItem>()
                {
                    new KeyValueItem(CorrectWordRate, CorrectWordRateText),
                    new KeyValueItem(100 - CorrectWordRate, (100 - CorrectWordRate).ToString() + "%")
                };
                }
                return _correctWordSource;
            }
        }

        [JsonIgnore]
        public List<KeyValueItem> CorrectGrammarSource
        {
            get
            {
                if (_correctGrammarSource == null)
                {
                    // Follows the same rule for the grammar rate, and a later change to
                    // CorrectGrammarRate is ignored once the list exists.
                    _correctGrammarSource = new List<KeyValueItem>()
                {
                    new KeyValueItem(CorrectGrammarRate, CorrectGrammarRateText),
                    new KeyValueItem(100 - CorrectGrammarRate, (100 - CorrectGrammarRate).ToString() + "%")
                };
                }
                return _correctGrammarSource;
            }
        }
    }
}
