/*
 * Declares two empty marker interfaces and a generic contract whose implementers receive an int
 * cycle and a group of type T.
 */
namespace Moon.Interfaces
{
    public interface IEditorUpdate
    {
    }

    public interface IEditorUpdateGroup
    {
    }

    public interface IEditorUpdate<T> : IEditorUpdate where T : IEditorUpdateGroup
    {
        void EditorUpdate( int cycle, T group );
    }
}
