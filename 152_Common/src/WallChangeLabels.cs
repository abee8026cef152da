/*
 * Holds three lists of label strings and a lookup that files all of them together under
 * WallChangeType.TrimElongateLocationCurve.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using WallCastCreator.Data;

static internal class WallChangeLabels
{
    static public Dictionary<WallChangeType, List<string>> LabelsByChangeType = new Dictionary<WallChangeType, List<string>>() { };
    static public List<string> TrimLabels = new List<string>()
    {
        "발생",
        "오류",
        "번호",
        "복사",
        "찾을",
        "보호",
        "저장",
        "관리자",
        "취소",
        "재확인",
        "호출",
        "상태",
        "바꾸",
    };
    static public List<string> ElongateLabels = new List<string>()
    {
        "지정",
        "복원",
        "계산",
        "행렬",
        "자르",
        "불러",
        "끝",
        "진행",
        "중지",
        "중단",
        "선택",
        "이름",
        "양식",
    };
    static public List<string> LocationLabels = new List<string>()
    {
        "설치",
        "작업",
        "시작",
        "단축",
        "실패",
        "완료",
        "성공",
        "준비",
        "지리적",
        "위치",
        "좌표",
        "아직",
        "설명",
    };

    /// <summary>
    /// Static field initialisers run before this body, so the three lists are already filled when
    /// they are joined in trim, elongate, location order. The lookup receives only this one key.
    /// </summary>
    static WallChangeLabels()
    {
        var FrmsInvalid = new List<string>() { };
        FrmsInvalid.AddRange(TrimLabels);
        FrmsInvalid.AddRange(ElongateLabels);
        FrmsInvalid.AddRange(LocationLabels);
        WallChangeLabels.LabelsByChangeType.Add(WallChangeType.TrimElongateLocationCurve, FrmsInvalid);
    }
}
