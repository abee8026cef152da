/*
 * Immutable pair of a GUID and a name, set once through the constructor.
 */
using System;

namespace DWGR;

public class ParamInfo
{
    private Guid mGuid;
    private string mName;

    public ParamInfo(Guid guid1, string name1)
    {
        mGuid = guid1;
        mName = name1;
    }


    public Guid GUID => mGuid;


    public string Name => mName;
}
