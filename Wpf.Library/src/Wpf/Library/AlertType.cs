/*
 * Four alert kinds, Error (0) to Question (3); Error is the default value.
 */
namespace Wpf.Library
{
    public enum AlertType
    {
        Error,
        Warning,
        Information,
        Question
    }
}
