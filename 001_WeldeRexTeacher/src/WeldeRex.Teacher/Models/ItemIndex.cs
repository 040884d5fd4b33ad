/*
 * A value-type pair of Index and SubIndex, copied on assignment.
 */
namespace WeldeRex.Teacher
{
	public struct ItemIndex
	{
		public int Index { get; set; }

		public int SubIndex { get; set; }


		public ItemIndex(int index, int subIndex)
		{
			Index = index;
			SubIndex = subIndex;
		}
	}
}
