// Stand-in for axcsCheck4Update.enVerion of the axcsCheck4Update update checker (third-party, not available):
// the four parts of a version number. The callers name them in three ways (one per version of the console);
// each name of a part has the same value.
namespace axcsCheck4Update
{
    public enum enVerion
    {
        Major = 0, smVer = 0, MajorRev = 0,
        Minor = 1, smMinorVer = 1, MinorRev = 1,
        Build = 2, smBuildVer = 2, Revision = 2,
        Private = 3, smRev = 3, Compilation = 3
    }
}
