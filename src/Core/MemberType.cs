/*
 * Member categories numbered from 1: Both is 1, IMD is 2 and MemeberOnly is 3. The default value 0
 * matches none of them.
 */
namespace ZalveTo.Recruitment.Core
{
    public enum MemberType
    {
        Both = 1,
        IMD,
        MemeberOnly
    }
}
