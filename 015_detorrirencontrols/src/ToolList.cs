/*
 * An observable list of tools that raises add, remove and change events.
 */
namespace de.torriren.controls
{
    public class ToolList : ObservableList<ITool>
    {

    }
}
