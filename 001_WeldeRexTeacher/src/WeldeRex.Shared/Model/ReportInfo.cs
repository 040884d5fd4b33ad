/*
 * Holds report texts and counts for data binding. Each setter does nothing when the value is
 * unchanged, comparing strings ordinally and ints by value. Otherwise it stores the value and
 * raises PropertyChanged twice, with the args built from the property name by
 * GetModelPropertyChangedEvent and then GetInnerPropertyChangedEvent. Every property is marked
 * JsonIgnore, so although the class opts all members in for serialization, none of these values
 * reach the JSON.
 */
using System;
using System.ComponentModel;
using WeldeRex.Shared.Model.DB;
using WeldeRex.Shared.Service;
using Newtonsoft.Json;

namespace WeldeRex.Shared.Model
{
    /// <summary>
    /// OptOut serializes every public member unless it is marked JsonIgnore, and all eight
    /// properties below carry that mark.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class ReportInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// These are backing fields. Strings start as null and ints start as 0, so setting a string
        /// to null or an int to 0 on a fresh instance raises no event.
        /// </summary>
        private string evaluateString, integrationString;
        private int medalString, eBookReadTimes, mistakeConsolidation, dictationTimes;
        private string suggest1, suggest2, suggestString;

        [JsonIgnore]
        public string EvaluateString
        {
            get => evaluateString;
            set
            {
                // The comparison is ordinal and case-sensitive: changing "a" to "A" raises events,
                // while null to null does not.
                if (string.Equals(evaluateString, value, StringComparison.Ordinal))
                    return;
                evaluateString = value;
                // Two events go out for one change, always in this order, so listeners of either
                // kind see every update.
                OnPropertyChanged(nameof(EvaluateString).GetModelPropertyChangedEvent());
                OnPropertyChanged(nameof(EvaluateString).GetInnerPropertyChangedEvent());
            }
        }

        [JsonIgnore]
        public string IntegrationString
        {
            get => integrationString;
            set
            {
                if (string.Equals(integrationString, value, StringComparison.Ordinal))
                    return;
                integrationString = value;
                OnPropertyChanged(nameof(IntegrationString).GetModelPropertyChangedEvent());
                OnPropertyChanged(nameof(IntegrationString).GetInnerPropertyChangedEvent());
            }
        }

        [JsonIgnore]
        public int MedalString
        {
            get => medalString;
            set
            {
                // Int properties compare by value, so assigning the same number again is silent.
                if (medalString == value)
                    return;
                medalString = value;
                OnPropertyChanged(nameof(MedalString).GetModelPropertyChangedEvent());
                OnPropertyChanged(nameof(MedalString).GetInnerPropertyChangedEvent());
            }
        }

        [JsonIgnore]
        public int EBookReadTimes
        {
            get => eBookReadTimes;
            set
            {
                if (eBookReadTimes == value)
                    return;
                eBookReadTimes = value;
                OnPropertyChanged(nameof(EBookReadTimes).GetModelPropertyChangedEvent());
                OnPropertyChanged(nameof(EBookReadTimes).GetInnerPropertyChangedEvent());
            }
        }

        [JsonIgnore]
        public int MistakeConsolidation
        {
            get => mistakeConsolidation;
            set
            {
                if (mistakeConsolidation == value)
                    return;
                mistakeConsolidation = value;
                OnPropertyChanged(nameof(MistakeConsolidation).GetModelPropertyChangedEvent());
                OnPropertyChanged(nameof(MistakeConsolidation).GetInnerPropertyChangedEvent());
            }
        }

        [JsonIgnore]
        public int DictationTimes
        {
            get => dictationTimes;
            set
            {
                if (dictationTimes == value)
                    return;
                dictationTimes = value;
                OnPropertyChanged(nameof(DictationTimes).GetModelPropertyChangedEvent());
                OnPropertyChanged(nameof(DictationTimes).GetInnerPropertyChangedEvent());
            }
        }

        [JsonIgnore]
        public string Suggest1
        {
            get => suggest1;
            set
            {
                if (string.Equals(suggest1, value, StringComparison.Ordinal))
                    return;
                suggest1 = value;
                OnPropertyChanged(nameof(Suggest1).GetModelPropertyChangedEvent());
                OnPropertyChanged(nameof(Suggest1).GetInnerPropertyChangedEvent());
            }
        }

        [JsonIgnore]
        public string Suggest2
        {
            get => suggest2;
            set
            {
                if (string.Equals(suggest2, value, StringComparison.Ordinal))
                    return;
                suggest2 = value;
                OnPropertyChanged(nameof(Suggest2).GetModelPropertyChangedEvent());
                OnPropertyChanged(nameof(Suggest2).GetInnerPropertyChangedEvent());
            }
        }

        [JsonIgnore]
        public string SuggestString
        {
            get => suggestString;
            set
            {
                if (string.Equals(suggestString, value, StringComparison.Ordinal))
                    return;
                suggestString = value;
                OnPropertyChanged(nameof(SuggestString).GetModelPropertyChangedEvent());
                OnPropertyChanged(nameof(SuggestString).GetInnerPropertyChangedEvent());
            }
        }

        /// <summary>
        /// field: puts NonSerialized on the delegate field behind the event, so subscribers are
        /// left out when the object is binary-serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when there are no subscribers; derived classes can call it to raise their
        /// own changes.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
