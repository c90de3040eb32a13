namespace Spc.Properties
{
	// Hand-written accessor for Resources.resx, with only the members that the program uses.
	internal class Resources
	{
		private static System.Resources.ResourceManager resourceMan;

		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
					resourceMan = new System.Resources.ResourceManager("Spc.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		internal static System.Drawing.Icon Icon1
		{
			get { return (System.Drawing.Icon)ResourceManager.GetObject("Icon1"); }
		}
	}
}
