using System.Collections.Generic;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
	/// <summary>
	/// Text item.
	/// </summary>
	public class TextItem
	{
		/// <summary>
		/// Gets or sets the order.
		/// </summary>
		/// <value>The order.</value>
		public int Order { get; set; }

		/// <summary>
		/// Gets or sets the audio.
		/// </summary>
		/// <value>The audio.</value>
		public string Audio { get; set; }

		/// <summary>
		/// Gets or sets the translate.
		/// </summary>
		/// <value>The translate.</value>
		public string Translate { get; set; }

		/// <summary>
		/// Gets or sets the locations.
		/// </summary>
		/// <value>The locations.</value>
		public List<Rectangle> Locations { get; set; }

		/// <summary>
		/// Gets or sets the rotation.
		/// </summary>
		/// <value>The rotation.</value>
		public double Rotation { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="WeldeRex.Teacher.TextItem"/> class.
		/// </summary>
		public TextItem()
		{
			// Locations starts empty rather than null, so Add works right after construction.
			Locations = new List<Rectangle>();
		}
	}

	/// <summary>
	/// Ebook item.
	/// </summary>
	public class EBookItem
	{
		/// <summary>
		/// Gets or sets the unit no.
		/// </summary>
		/// <value>The unit no.</value>
		public int UnitNo { get; set; }

		/// <summary>
		/// Gets or sets the name of the course.
		/// </summary>
		/// <value>The name of the course.</value>
		public string CourseName { get; set; }

		/// <summary>
		/// Gets or sets the image url.
		/// </summary>
		/// <value>The image url.</value>
		public string ImageUrl { get; set; }

		/// <summary>
		/// Gets or sets the image width.
		/// </summary>
		/// <value>The image width.</value>
		public int ImageWidth { get; set; } = 2049;

		/// <summary>
		/// Gets or sets the height of the image.
		/// </summary>
		/// <value>The height of the image.</value>
		public int ImageHeight { get; set; } = 1930;

		/// <summary>
		/// Gets or sets the items.
		/// </summary>
		/// <value>The items.</value>
		public List<TextItem> Items { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="WeldeRex.Teacher.EBookItem"/> class.
		/// </summary>
		public EBookItem()
		{
			// Items starts empty, so callers can add text items without a null check.
			Items = new List<TextItem>();
		}

		/// <summary>
		/// Builds one page holding a single text item with two location rectangles. ImageWidth and
		/// ImageHeight keep their defaults of 2049 by 1930.
		/// </summary>
		public static EBookItem GetDemoData()
		{
			var result = new EBookItem
			{
				ImageUrl = "http://cdn.example/ebook/img/book.png"
			};

			var item = new TextItem
			{
				Order = 1,
				Audio = "NRE-B1U1-EP-01.mp3"
			};
			// Rectangle takes x, y, width and height, so this spans x 250 to 480 and y 220 to 320.
			item.Locations.Add(new Rectangle(250, 220, 230, 100));
			item.Locations.Add(new Rectangle(1180, 180, 170, 60));

			result.Items.Add(item);

			return result;
		}

	}
}
