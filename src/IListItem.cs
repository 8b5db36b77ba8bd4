/// <summary>
/// A panel that ItemList fills with one item and can mark as the one in view.
/// </summary>
public interface IListItem {
    void SetData(object dataObject);
    void IsActive();
}
