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

    public static partial class ModelEventArgsCache
    {
        public static readonly PropertyChangedEventArgs ID = new(nameof(ID)), ExerciseIcon = new(nameof(ExerciseIcon)),
            ExerciseTitle = new(nameof(ExerciseTitle)), ExerciseState = new(nameof(ExerciseState)), GroupID = new(nameof(GroupID)), Date = new(nameof(Date));
    }

    public static partial class ViewModelEventArgsCache
    {
        public static readonly PropertyChangedEventArgs ID = ModelEventArgsCache.ID, ExerciseIcon = ModelEventArgsCache.ExerciseIcon,
            ExerciseTitle = ModelEventArgsCache.ExerciseTitle, ExerciseState = ModelEventArgsCache.ExerciseState,
            GroupID = ModelEventArgsCache.GroupID, Date = ModelEventArgsCache.Date;
    }
}

namespace WeldeRex.Shared.Model
{
    public static class PropertyChangedEventArgsExtensions
    {
        private static readonly ConcurrentDictionary<string, PropertyChangedEventArgs> Cache = new();

        public static PropertyChangedEventArgs GetModelPropertyChangedEvent(this string name) => Cache.GetOrAdd(name, n => new PropertyChangedEventArgs(n));

        public static PropertyChangedEventArgs GetInnerPropertyChangedEvent(this string name) => Cache.GetOrAdd(name, n => new PropertyChangedEventArgs(n));
    }
}
