/*
 * An Image carrying two extra values, an integer Flag and a string ImagePath. Each raises
 * PropertyChanged only when the new value differs, with strings compared ordinally, so bindings
 * refresh once per real change.
 */
using System;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
	public class CustomImage: Image
    {
        public int Flag
        {
            get => this._flag;

            set
            {
                if (this._flag == value)
                    return;

                this._flag = value;
                this.OnPropertyChanged(nameof(Flag));
            }
        }
        private int _flag;

        public string ImagePath
        {
            get => this._imagepath;

            set
            {
                if (string.Equals(this._imagepath, value, StringComparison.Ordinal))
                    return;

                this._imagepath = value;
                this.OnPropertyChanged(nameof(ImagePath));
            }
        }
        private string _imagepath = "" ;

    }
}
