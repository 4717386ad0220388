/*
 * Serializable holder for a list of component info entries.
 */
using CustomHuman;
using System;
using System.Collections.Generic;

namespace AppMain
{
	[Serializable]
	public class CustomHumanData
	{
		public List<ComponentInfo> datas = new List<ComponentInfo>();
	}
}
