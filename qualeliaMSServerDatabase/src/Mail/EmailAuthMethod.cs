/*
 * Declares an enum with no named members; zero is its default value.
 */
namespace qualelia.Mail.Common;

public enum EmailAuthMethod
{
}
