/*
 * Serialization contracts for pathfinding graphs: settings for any object, node arrays for graphs,
 * and graph settings handled by a separate editor-side object.
 */
namespace Pathfinding
{
	/// <summary>
	/// Graphs add node serialization on top of the settings methods inherited from
	/// ISerializableObject.
	/// </summary>
	public interface ISerializableGraph : ISerializableObject
	{
		void SerializeNodes(Node[] nodes, AstarSerializer serializer);

		void DeSerializeNodes(Node[] nodes, AstarSerializer serializer);

		Node[] CreateNodes(int num);
	}

	public interface ISerializableGraphEditor
	{
		void SerializeSettings(NavGraph target, AstarSerializer serializer);

		void DeSerializeSettings(NavGraph target, AstarSerializer serializer);
	}

	public interface ISerializableObject
	{
		void SerializeSettings(AstarSerializer serializer);

		void DeSerializeSettings(AstarSerializer serializer);
	}
}
