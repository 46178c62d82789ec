using System.Collections.Generic;
using ProtoBuf;

namespace SaveModels
{
	/// <summary>
	/// What credits.binary holds: the settings and the three save slots of VariablesforSaving.
	/// </summary>
	[ProtoContract]
	public class SaveState
	{
		[ProtoMember(1)]
		public Dictionary<string, int> settings;

		[ProtoMember(2)]
		public Dictionary<string, List<int>> saveSlot1;

		[ProtoMember(3)]
		public Dictionary<string, List<int>> saveSlot2;

		[ProtoMember(4)]
		public Dictionary<string, List<int>> saveSlot3;
	}
}
