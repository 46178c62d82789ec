using System;
using System.IO;
using ProtoBuf.Meta;

/// <summary>
/// The save file's protobuf serializer, over protobuf-net's runtime model.
/// </summary>
public class SaveSerializer
{
	private static readonly TypeModel model = RuntimeTypeModel.Create();

	public void Serialize(Stream dest, object value)
	{
		model.Serialize(dest, value);
	}

	/// <summary>
	/// Reads source's message into value, which must be of the given type, and returns it.
	/// </summary>
	public object Deserialize(Stream source, object value, Type type)
	{
		return model.Deserialize(source, value, type);
	}
}
