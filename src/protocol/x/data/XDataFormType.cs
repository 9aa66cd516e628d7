/*
 * Values of a data form's type attribute, written as their names.
 */
namespace agsXMPP.protocol.x.data
{
    public enum XDataFormType
    {
        form,
        submit,
        cancel,
        result
    }
}
