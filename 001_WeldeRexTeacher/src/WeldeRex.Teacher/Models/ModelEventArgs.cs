/*
 * Keeps reusable PropertyChangedEventArgs, so raising change notifications does not allocate a new
 * object each time. ModelEventArgsCache creates one instance per fixed property name.
 * ViewModelEventArgsCache exposes those very same instances under the same field names. The string
 * extensions create and reuse instances for any name through one concurrent dictionary, which is
 * separate from the fixed fields.
 */
using System.Collections.Concurrent;
using System.ComponentModel;

namespace WeldeRex.Teacher
{
    public enum ExerciseStateType
    {
        assignable,
        assigned,
        completed
    }

    public static class ModelEventArgsCache
    {
        /// <summary>
        /// Each instance's PropertyName is its own field name, so raising ModelEventArgsCache.Name
        /// reports "Name".
        /// </summary>
        public static readonly PropertyChangedEventArgs ID = new(nameof(ID)), Id = new(nameof(Id)), ExerciseIcon = new(nameof(ExerciseIcon)), ExerciseTitle = new(nameof(ExerciseTitle)),
            ExerciseState = new(nameof(ExerciseState)), GroupID = new(nameof(GroupID)), Date = new(nameof(Date)), TitleID = new(nameof(TitleID)),
            IsSelected = new(nameof(IsSelected)), Index = new(nameof(Index)), NewsDetail = new(nameof(NewsDetail)), SenderName = new(nameof(SenderName)),
            ClassName = new(nameof(ClassName)), ToName = new(nameof(ToName)), SendTime = new(nameof(SendTime)), OPCode = new(nameof(OPCode)),
            GoodsList = new(nameof(GoodsList)), GoodsId = new(nameof(GoodsId)), GoodsCode = new(nameof(GoodsCode)), GoodsName = new(nameof(GoodsName)),
            GoodsCount = new(nameof(GoodsCount)), Selected = new(nameof(Selected)), NoSubscribe = new(nameof(NoSubscribe)), StudentId = new(nameof(StudentId)),
            HeadImage = new(nameof(HeadImage)), Name = new(nameof(Name));
    }

    public static class ViewModelEventArgsCache
    {
        /// <summary>
        /// Each field refers to the matching ModelEventArgsCache instance, so both classes hand out
        /// the same objects. Reading those fields runs ModelEventArgsCache's initializer first, so
        /// none of these fields is null.
        /// </summary>
        public static readonly PropertyChangedEventArgs ID = ModelEventArgsCache.ID, Id = ModelEventArgsCache.Id, ExerciseIcon = ModelEventArgsCache.ExerciseIcon, ExerciseTitle = ModelEventArgsCache.ExerciseTitle,
            ExerciseState = ModelEventArgsCache.ExerciseState, GroupID = ModelEventArgsCache.GroupID, Date = ModelEventArgsCache.Date, TitleID = ModelEventArgsCache.TitleID,
            IsSelected = ModelEventArgsCache.IsSelected, Index = ModelEventArgsCache.Index, NewsDetail = ModelEventArgsCache.NewsDetail, SenderName = ModelEventArgsCache.SenderName,
            ClassName = ModelEventArgsCache.ClassName, ToName = ModelEventArgsCache.ToName, SendTime = ModelEventArgsCache.SendTime, OPCode = ModelEventArgsCache.OPCode,
            GoodsList = ModelEventArgsCache.GoodsList, GoodsId = ModelEventArgsCache.GoodsId, GoodsCode = ModelEventArgsCache.GoodsCode, GoodsName = ModelEventArgsCache.GoodsName,
            GoodsCount = ModelEventArgsCache.GoodsCount, Selected = ModelEventArgsCache.Selected, NoSubscribe = ModelEventArgsCache.NoSubscribe, StudentId = ModelEventArgsCache.StudentId,
            HeadImage = ModelEventArgsCache.HeadImage, Name = ModelEventArgsCache.Name;
    }
}

namespace WeldeRex.Shared.Model
{
    public static class PropertyChangedEventArgsExtensions
    {
        /// <summary>
        /// Both extension methods share this cache, so a name gets one instance whichever method
        /// asks first. Entries are only ever added.
        /// </summary>
        private static readonly ConcurrentDictionary<string, PropertyChangedEventArgs> Cache = new();

        /// <summary>
        /// Under contention GetOrAdd may call the factory more than once, but only one instance is
        /// stored, and every caller gets that one.
        /// </summary>
        public static PropertyChangedEventArgs GetModelPropertyChangedEvent(this string name) => Cache.GetOrAdd(name, n => new PropertyChangedEventArgs(n));

        /// <summary>
        /// Uses the same cache and key as GetModelPropertyChangedEvent, so both return the same
        /// object for a given name. That object is not the ModelEventArgsCache field of the same
        /// name.
        /// </summary>
        public static PropertyChangedEventArgs GetInnerPropertyChangedEvent(this string name) => Cache.GetOrAdd(name, n => new PropertyChangedEventArgs(n));
    }
}
