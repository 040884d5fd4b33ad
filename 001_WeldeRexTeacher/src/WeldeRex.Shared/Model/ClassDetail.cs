/*
 * Class model deserialised by Json.NET using the snake_case names in the attributes. Id and
 * Ranking have no attribute, so they match by their own names. The four display properties raise
 * PropertyChanged through Set only when they really change, so bound items update in place; the
 * other properties are plain.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace WeldeRex.Shared.Model
{
    // One class as the server describes it (class/info op=1, teacher/class_list); MessageClassInfo is the shelf's name for the same model.
    public class ClassDetail : INotifyPropertyChanged
    {
        private string _className, _schoolName, _currentBook;
        private int _studentCounts;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }

        [JsonProperty("class_name")]
        public string ClassName { get => _className; set => Set(ref _className, value); }

        [JsonProperty("school_name")]
        public string SchoolName { get => _schoolName; set => Set(ref _schoolName, value); }

        [JsonProperty("course_name")]
        public string CurrentBook { get => _currentBook; set => Set(ref _currentBook, value); }

        [JsonProperty("student_num")]
        public int StudentCounts { get => _studentCounts; set => Set(ref _studentCounts, value); }

        [JsonProperty("course_id")]
        public int CourseId { get; set; }

        [JsonProperty("im_id")]
        public string ImId { get; set; }

        public int Ranking { get; set; }

        /// <summary>
        /// Never read from or written to JSON; it stays null until code sets it.
        /// </summary>
        [JsonIgnore]
        public List<string> StudentIdList { get; set; }

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Adds nothing, so it deserialises and binds exactly like ClassDetail.
    /// </summary>
    public class MessageClassInfo : ClassDetail
    {
    }
}

namespace WeldeRex.Shared.Dao { }
namespace WeldeRex.Shared.Range { }
namespace WeldeRex.Shared.Util { }
namespace WeldeRex.Teacher.ViewModels { }
