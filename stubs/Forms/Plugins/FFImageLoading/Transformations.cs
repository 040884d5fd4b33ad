// Stands in for FFImageLoading's transformations (FFImageLoading.Work.ITransformation, FFImageLoading.Transformations.*): each names its effect by Key.
namespace FFImageLoading.Work
{
    public partial interface ITransformation
    {
        string Key { get; }
    }
}

namespace FFImageLoading.Transformations
{
    public partial class CircleTransformation : Work.ITransformation
    {
        /// <summary>
        /// Keys here are fixed names, unlike FFImageLoading's, which also carry the
        /// transformation's parameters.
        /// </summary>
        public string Key => "CircleTransformation";
    }

    public partial class CropTransformation : Work.ITransformation
    {
        public string Key => "CropTransformation";
    }
}
