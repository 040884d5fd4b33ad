/*
 * Handler signature for events that carry HItemsViewEventArgs.
 */
namespace WeldeRex.Shared.Control
{
    public delegate void HItemsViewItemTEventHandler(object sender, HItemsViewEventArgs e);
}
