// Stand-in for the Android platform: org.w3c.dom (the node interfaces XMLUtils reads).
namespace Org.W3c.Dom
{
    public interface INode : Android.Runtime.IJavaObject
    {
        string NodeName { get; }
        string NodeValue { get; }
        short NodeType { get; }
        INode FirstChild { get; }
        INodeList ChildNodes { get; }
        INamedNodeMap Attributes { get; }
        void Normalize();
    }

    public interface IDocument : INode
    {
    }

    public interface INodeList : Android.Runtime.IJavaObject
    {
        int Length { get; }
        INode Item(int index);
    }

    public interface INamedNodeMap : Android.Runtime.IJavaObject
    {
        int Length { get; }
        INode Item(int index);
    }
}
