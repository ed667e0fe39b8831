/*
 * Content views: Import or Files, in that order (0 and 1).
 */
namespace com.milato.cs4outlook.controllers
{
    public enum ContentShowType
    {
        Import,
        Files
    }
}
