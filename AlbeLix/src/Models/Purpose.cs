/*
 * Edition purpose; Evaluation, the first member, is the default value.
 */
namespace AlbeLix.Models
{
    public enum Purpose
    {
        Evaluation,
        Professional
    }
}
