/*
 * Adds nothing to CardGame.ViewModels.MainViewModel, and its empty constructor only implicitly
 * calls the parameterless base constructor.
 */
namespace EuchreViewModels
{
    public class EuchreMainViewModel : CardGame.ViewModels.MainViewModel
    {
        public EuchreMainViewModel()
        {
        }
    }
}
