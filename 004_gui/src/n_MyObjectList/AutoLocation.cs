/*
 * Holds one guide line for auto-aligning UI modules: type, use flag, two reference modules, a
 * target module and an offset.
 */
namespace n_MyObjectList
{
	using n_UIModule;

	//界面控件自动对齐时的一条参考线
	public class AutoLocation
	{
		public int NearType;
		public bool isUsed;
		public UIModule UIModule0;
		public UIModule UIModule1;
		public UIModule TargetUIModule;
		public int Offset;

		public AutoLocation(int nearType)
		{
			NearType = nearType;
			isUsed = false;
			Offset = 0;
		}
	}
}
