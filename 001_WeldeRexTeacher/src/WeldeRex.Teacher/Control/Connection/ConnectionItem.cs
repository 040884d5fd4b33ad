/*
 * Holds one item of a matching exercise and toggles its highlight. It stores the item's text or
 * image source in Content, the view built for it, its (group, index) Position and the Positions of
 * the items linked to it.
 */
using WeldeRex.Shared.Control;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
	public class ConnectionItem
	{
		public string Temp { get; set; }
		public Point Position { get; set; }
		public bool IsFromResouce { get; set; }
		public View View { get; set; }
		public bool IsText { get; set; } = true;
		public string Content { get; set; } = string.Empty;
		public System.Collections.Generic.List<Point> ConnectTo { get; set; } = new System.Collections.Generic.List<Point>();
		/// <summary>
		/// Requires View to be set to a Layout&lt;View&gt;; text items turn their labels red and
		/// image items drop to half opacity.
		/// </summary>
		public void Select()
		{
			if (IsText)
			{
				foreach (var item in (View as Layout<View>).Children)
				{
					if (item is CustomLabel)
					{
						(item as CustomLabel).TextColor = Color.Red;
					}
				}
			}
			else
			{
				foreach (var item in (View as Layout<View>).Children)
				{
					if (item is CustomImage)
					{
						(item as CustomImage).Opacity = 0.5;
					}
				}
			}
		}
		/// <summary>
		/// Reverts Select: labels go back to green, the colour AddChild gives them, and images
		/// return to the Image default opacity.
		/// </summary>
		public void UnSelect()
		{
			if (IsText)
			{
				foreach (var item in (View as Layout<View>).Children)
				{
					if (item is CustomLabel)
					{
						(item as CustomLabel).TextColor = Color.Green;
					}
				}
			}
			else
			{
				foreach (var item in (View as Layout<View>).Children)
				{
					if (item is CustomImage)
					{
						(item as CustomImage).Opacity = (double)Image.OpacityProperty.DefaultValue;
					}
				}
			}
		}
	}
}
