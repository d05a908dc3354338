//types held by the shared data among the pages
namespace WebPictureViewer.Classes
{
    public class function
    {
    }

    public class variable
    {
    }

    public class TextMessage
    {
    }
}
