// Stand-in for Sytazo.Escort.ViewModelBase (the maker's MVVM library): property change notification.
namespace Sytazo.Escort
{
    public abstract class ViewModelBase : BindableObject
    {
    }
}
