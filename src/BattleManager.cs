/*
 * Turns server fight events into the battle view. While enabled it listens for FightEvent; battle
 * start and full inventory events rebuild Snapshots and sync the red and blue lists of the 战斗视图
 * singleton, which must already exist. A battle video is replayed entry by entry: each handler
 * finds units in Snapshots by id, pushes HP changes into both the snapshot and its view item, and
 * appends text to battleMessage, which is sent to the view as one line at each RoundEnd. About a
 * second after a video has been parsed, it sends SetBattleVideoDone to the server.
 */
using Hope.Common.Code;
using Hope.Common.Model;
using Hope.Common.Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattleManager : MonoBehaviour
{
    /// <summary>
    /// Parameter key for the unit list in BattleInventory events, given as a raw byte rather than a
    /// ParameterCode.
    /// </summary>
    private const byte InventoryUnitsKey = 1;

    /// <summary>
    /// Turned into hex RGBA inside rich-text color tags around unit names in log lines.
    /// </summary>
    public Color 红方名字颜色;
    public Color 蓝方名字颜色;
    /// <summary>
    /// Client copy of one unit, filled from a byte-keyed dictionary by NetworkDataContract; each
    /// attribute names the BattleParameterCode key that feeds its property.
    /// </summary>
    public class BattleClientUnitSnapshot
    {
        [NetworkDataMember(Code = (byte)BattleParameterCode.UnitId)]
        public BattleUnitId Id
        {
            get; set;
        }
        [NetworkDataMember(Code = (byte)BattleParameterCode.UnitName)]
        public string Name
        {
            get; set;
        }
        [NetworkDataMember(Code = (byte)BattleParameterCode.Title)]
        public string Title
        {
            get; set;
        }
        [NetworkDataMember(Code = (byte)BattleParameterCode.ModelType)]
        public int ModelTypeId
        {
            get; set;
        }
        [NetworkDataMember(Code = (byte)BattleParameterCode.UnitLevel)]
        public int Level
        {
            get; set;
        }
        [NetworkDataMember(Code = (byte)BattleParameterCode.Hp)]
        public int Hp
        {
            get; set;
        }
        [NetworkDataMember(Code = (byte)BattleParameterCode.HpMax)]
        public int HpMax
        {
            get; set;
        }
        [NetworkDataMember(Code = (byte)BattleParameterCode.Mp)]
        public int Mp
        {
            get; set;
        }
        [NetworkDataMember(Code = (byte)BattleParameterCode.MpMax)]
        public int MpMax
        {
            get; set;
        }
        [NetworkDataMember(Code = (byte)BattleParameterCode.Buffs)]
        public Dictionary<byte, byte> Buffs
        {
            get; set;
        }
        [NetworkDataMember(Code = (byte)BattleParameterCode.SpeechBubbles)]
        public string Message
        {
            get; set;
        }
        [NetworkDataMember(Code = (byte)BattleParameterCode.Star)]
        public byte Star { get; set; }
        [NetworkDataMember(Code = (byte)BattleParameterCode.Stage)]
        public byte Stage { get; set; }
        [NetworkDataMember(Code = (byte)BattleParameterCode.BottomEffectType)]
        public byte BottomEffectType { get; set; }
        [NetworkDataMember(Code = (byte)BattleParameterCode.WeaponEffectType)]
        public byte WeaponEffectType { get; set; }
    }
    /// <summary>
    /// The current roster: ParseSnapShot clears and refills it, and TryGetOwner and TryGetTarget
    /// search it by id, so HP written to these objects carries over from one video entry to the
    /// next.
    /// </summary>
    public List<BattleClientUnitSnapshot> Snapshots = new List<BattleClientUnitSnapshot>();

    /// <summary>
    /// Highest round number announced so far; reset to 0 at battle start so each round header
    /// prints once.
    /// </summary>
    private short round;
    /// <summary>
    /// Text gathered for the current round; AppendMessage joins parts with a full-width comma and
    /// RoundEnd flushes it.
    /// </summary>
    private string battleMessage;
    private void OnEnable()
    {
        // The listener follows enable state, so fight events that arrive while this component is
        // disabled are not handled.
        NetworkFactory.AddEventListener(EventCode.FightEvent, OnFightEvent);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveEventListener(EventCode.FightEvent, OnFightEvent);
    }

    private void OnFightEvent(ExitGames.Client.Photon.EventData eventData)
    {
        GameUtils.TryReadDic(eventData.Parameters, (byte)ParameterCode.SubOperationCode, out FightEventCode subCode);
        // Each branch returns, so one event is handled by at most one branch.
        if (subCode == FightEventCode.BattleBegin)//战斗开始
        {
            GameUtils.TryReadDic(eventData.Parameters, (byte)ParameterCode.BattleCamp, out BattleCamp myCamp);
            GameUtils.TryReadDic(eventData.Parameters, (byte)ParameterCode.UnitSupporter, out bool isSupport);
            // ParseSnapShot sorts units into view lists by each Id.Camp, so placement comes from
            // the ids, not from which array carried them.
            GameUtils.TryReadDic(eventData.Parameters, (byte)ParameterCode.UnitSnapshotArray, out IList redTeam);
            GameUtils.TryReadDic(eventData.Parameters, (byte)ParameterCode.UnitSnapshotArray2, out IList blueTeam);
            GameUtils.TryReadDic(eventData.Parameters, (byte)ParameterCode.HostStatesManange, out bool isHost);
            GameUtils.TryReadDic(eventData.Parameters, (byte)ParameterCode.SupportEnabled, out bool enable);
            GameUtils.TryReadDic(eventData.Parameters, (byte)ParameterCode.VideoUrl, out string videoUrl);
            Debug.LogFormat("*** 收到了 战斗开始 {0},{1},support={2},enable={3}", redTeam?.Count, blueTeam?.Count, isHost, enable);

            BaseViewModel<战斗视图>.Instance.OnBattleStart();
            BaseViewModel<战斗视图>.Instance.AddMessage("战斗开始");
            // After this reset, the next BattleRoundSingle with round 1 prints a header.
            round = 0;

            ParseSnapShot(redTeam);
            return;
        }
        if (subCode == FightEventCode.BattleEnd)
        {
            BaseViewModel<战斗视图>.Instance.AddMessage("   ");
            BaseViewModel<战斗视图>.Instance.AddMessage("战斗结束");
            return;
        }
        if (subCode == FightEventCode.BattleRoundSingle)
        {
            GameUtils.TryReadDic(eventData.Parameters, (byte)ParameterCode.BattleRound, out short r);
            GameUtils.TryReadDic(eventData.Parameters, (byte)ParameterCode.BattleRoundPhase, out RoundStageTypeCode sc);
            // Only a higher round prints a header: several phases of round 3 print 【第3回合】 once,
            // and a lower round number is ignored.
            if (r > round)
            {
                round = r;
                BaseViewModel<战斗视图>.Instance.AddMessage("  ");
                BaseViewModel<战斗视图>.Instance.AddMessage($"【第{round}回合】");

            }
            Debug.LogFormat("第{0}回合,{1}", round, sc);
            return;
        }
        if (subCode == FightEventCode.InputStateChange)
        {
            Debug.LogFormat("输入状态变更");

            return;
        }
        if (subCode == FightEventCode.BattleInventory)
        {
            Debug.LogFormat("*** 收到了 全量战斗单位");
            // A full roster refresh goes through ParseSnapShot, which updates view items that
            // already exist in place.
            GameUtils.TryReadDic(eventData.Parameters, InventoryUnitsKey, out IList units);

            ParseSnapShot(units);
            return;
        }

        if (subCode == FightEventCode.BattleVideo)
        {
            // Cast directly, so a missing BehaviorList key or an element that is not
            // Dictionary<byte, object> throws here.
            List<Dictionary<byte, object>> videos = ((IList)eventData.Parameters[(byte)ParameterCode.BehaviorList]).Cast<Dictionary<byte, object>>().ToList();

            ParseVideo(videos);

            // ParseVideo runs to the end before the coroutine starts, so the done notice always
            // follows the whole replay.
            StartCoroutine(SetBattleVideoDone());
        }
    }

    private IEnumerator SetBattleVideoDone()
    {
        // WaitForSeconds counts scaled time, so with timeScale at 0 the notice is held back.
        yield return new WaitForSeconds(1f);
        NetworkFactory.SendOperation(OperationCode.SetBattleVideoDone);
    }
    /// <summary>
    /// Replaces Snapshots with new objects, then merges them into the view lists: a unit already
    /// shown (same Id) is updated in place, a new one is appended, and view items absent from the
    /// new roster stay as they are. A null list throws at the first foreach.
    /// </summary>
    private void ParseSnapShot(IList battleUnitsDicList)
    {
        // Clearing first means later video lookups see only this roster.
        Snapshots.Clear();
        foreach (var item in battleUnitsDicList)
        {
            BattleClientUnitSnapshot snapshot = new BattleClientUnitSnapshot();
            NetworkDataContract<BattleClientUnitSnapshot>.Deserialize((Dictionary<byte, object>)item, snapshot);
            Snapshots.Add(snapshot);
        }
        foreach (var snapshot in Snapshots)
        {
            // Any camp other than RedParticipant, BlueParticipant included, goes to BlueList.
            if (snapshot.Id.Camp == BattleCamp.RedParticipant)//红方
            {
                var vm = BaseViewModel<战斗视图>.Instance.RedList.FirstOrDefault(p => p.Id == snapshot.Id);
                if (vm == null)
                {
                    vm = new 战斗视图.BattleItemViewModel();
                    vm.Id = snapshot.Id;
                    vm.UnitName = snapshot.Name;
                    vm.Hp = snapshot.Hp;
                    vm.HpMax = snapshot.HpMax;
                    vm.Level = snapshot.Level;
                    // Float division gives the bar fill: Hp 30 and HpMax 120 give 0.25.
                    vm.HpBar = (float)vm.Hp / vm.HpMax;
                    BaseViewModel<战斗视图>.Instance.RedList.Add(vm);
                }
                else
                {
                    vm.UnitName = snapshot.Name;
                    vm.HpMax = snapshot.HpMax;
                    vm.Hp = snapshot.Hp;
                    vm.Level = snapshot.Level;
                    // Recomputed from the values just written, so a changed HpMax is reflected.
                    vm.HpBar = (float)vm.Hp / vm.HpMax;
                }
            }
            else//蓝方
            {
                var vm = BaseViewModel<战斗视图>.Instance.BlueList.FirstOrDefault(p => p.Id == snapshot.Id);
                if (vm == null)
                {
                    vm = new 战斗视图.BattleItemViewModel();
                    vm.Id = snapshot.Id;
                    vm.UnitName = snapshot.Name;
                    vm.Hp = snapshot.Hp;
                    vm.HpMax = snapshot.HpMax;
                    vm.Level = snapshot.Level;
                    vm.HpBar = (float)vm.Hp / vm.HpMax;
                    BaseViewModel<战斗视图>.Instance.BlueList.Add(vm);
                }
                else
                {
                    vm.UnitName = snapshot.Name;
                    vm.HpMax = snapshot.HpMax;
                    vm.Hp = snapshot.Hp;
                    vm.Level = snapshot.Level;
                    vm.HpBar = (float)vm.Hp / vm.HpMax;
                }
            }
        }
    }
    /// <summary>
    /// Replays entries in order. An entry without BehaviorType keeps
    /// default(BattleClientBehaviorTypeCode) and goes to whichever case matches that value.
    /// </summary>
    private void ParseVideo(List<Dictionary<byte, object>> videos)
    {
        Debug.LogFormat("*** 收到了战斗录像:{0}", videos.Count);
        for (int i = 0; i < videos.Count; i++)
        {
            var video = videos[i];
            BattleClientBehaviorTypeCode behaviorTypeCode = default;
            if (video.TryGetValue((byte)BattleParameterCode.BehaviorType, out object v))
            {
                // Unboxed as byte first, so the value must have been sent as a byte; any other
                // boxed type throws InvalidCastException.
                behaviorTypeCode = (BattleClientBehaviorTypeCode)(byte)v;
            }

            switch (behaviorTypeCode)
            {
                case BattleClientBehaviorTypeCode.Round:
                    // Round entries are skipped; continue and break lead to the same next entry
                    // because nothing follows the switch.
                    continue;
                case BattleClientBehaviorTypeCode.AttackMelee:
                    解析近战攻击行为(video);
                    break;
                case BattleClientBehaviorTypeCode.Hurt:
                    解析被攻击行为(video);
                    break;
                case BattleClientBehaviorTypeCode.BuffChange:
                    UpdateUnit(video);
                    break;
                case BattleClientBehaviorTypeCode.GroupMagic:
                    解析群体特效(video);
                    break;
                case BattleClientBehaviorTypeCode.RoundEnd:
                    Debug.LogFormat("----------------------");
                    // Flushes the round's text as one view message.
                    if (!string.IsNullOrEmpty(battleMessage))
                        BaseViewModel<战斗视图>.Instance.AddMessage(battleMessage);
                    // Reset to empty, which AppendMessage treats the same as null, so the next
                    // part starts a new line.
                    battleMessage = "";
                    break;
                case BattleClientBehaviorTypeCode.Leave:
                    解析离场行为(video, ref battleMessage);
                    break;
                case BattleClientBehaviorTypeCode.Enter:
                case BattleClientBehaviorTypeCode.SummonBattalion:
                case BattleClientBehaviorTypeCode.SummonDisassemble:
                case BattleClientBehaviorTypeCode.AttributeChange:
                case BattleClientBehaviorTypeCode.Step:
                case BattleClientBehaviorTypeCode.Unknown:
                // These codes share the default branch and are only logged as errors.
                default:
                    Debug.LogErrorFormat("暂未开发:{0}", behaviorTypeCode);
                    break;
            }
        }
    }

    /// <summary>
    /// Needs both the SourceEnt unit and the Target unit in Snapshots; if either is missing it logs
    /// and appends nothing. Only the attacker's name is written, colored by camp.
    /// </summary>
    private void 解析近战攻击行为(Dictionary<byte, object> dic)
    {
        if (!TryGetOwner(dic, out BattleClientUnitSnapshot owner))
        {
            Debug.LogFormat("未找到owner");
            return;
        }

        if (!TryGetTarget(dic, out BattleClientUnitSnapshot target))
        {
            Debug.LogFormat("目标丢失了");
            return;
        }
        // ToHtmlStringRGBA returns eight hex digits, so opaque pure red gives <color=#FF0000FF>.
        string colorName = "#" + ColorUtility.ToHtmlStringRGBA(红方名字颜色);
        if (owner.Id.Camp == BattleCamp.BlueParticipant)
        {
            colorName = "#" + ColorUtility.ToHtmlStringRGBA(蓝方名字颜色);
        }
        AppendMessage("<color=" + colorName + ">" + owner.Name + "</color>使用普通攻击");
    }

    /// <summary>
    /// Reports the unit as hit, then, if the entry carries Hp, applies the change to the snapshot
    /// and view and describes it.
    /// </summary>
    private void 解析被攻击行为(Dictionary<byte, object> dic)
    {
        if (!TryGetOwner(dic, out BattleClientUnitSnapshot owner))
        {

            Debug.LogFormat("未找到owner");
            return;
        }

        string colorName = "#" + ColorUtility.ToHtmlStringRGBA(红方名字颜色);
        if (owner.Id.Camp == BattleCamp.BlueParticipant)
        {
            colorName = "#" + ColorUtility.ToHtmlStringRGBA(蓝方名字颜色);
        }

        AppendMessage("<color=" + colorName + ">" + owner.Name + "</color>被击中");

        if (TryParse(dic, BattleParameterCode.Hp, out int chp))
        {
            // The change is measured against the stored HP: stored 100 and new 70 give -30, shown
            // in red; new 110 gives +10.
            int change = chp - owner.Hp;
            if (change != 0)
            {
                SetNewHp(owner, chp);
                if (change > 0)
                {
                    AppendMessage(string.Format("血量+{0}", change));
                }
                else
                {
                    AppendMessage(string.Format("血量<color=red>{0}</color>", change));
                }
            }
            // Reads snapshot HP, which SetNewHp has just updated, and runs even when HP did not
            // change.
            if (owner.Hp <= 0)
            {
                AppendMessage("<color=" + colorName + ">" + owner.Name + "</color>死亡了");
                return;
            }
        }

    }

    /// <summary>
    /// Writes HP to the snapshot, then to the view item with the same id in RedList, or else in
    /// BlueList; a unit with no view item changes only in the snapshot.
    /// </summary>
    private void SetNewHp(BattleClientUnitSnapshot owner, int newHp)
    {
        owner.Hp = newHp;
        var vm = BaseViewModel<战斗视图>.Instance.RedList.FirstOrDefault(p => p.Id == owner.Id);
        if (vm == null)
        {
            vm = BaseViewModel<战斗视图>.Instance.BlueList.FirstOrDefault(p => p.Id == owner.Id);
        }
        if (vm != null)
        {
            vm.Hp = newHp;
            // Uses the view item's HpMax, not the snapshot's.
            vm.HpBar = (float)vm.Hp / vm.HpMax;
        }
    }

    /// <summary>
    /// Appends a group-skill line naming the EffectType; with no EffectType key, nothing is
    /// appended.
    /// </summary>
    private void 解析群体特效(Dictionary<byte, object> dic)
    {
        if (!TryGetOwner(dic, out BattleClientUnitSnapshot owner))
        {
            Debug.LogFormat("未找到owner");
            return;
        }
        // Non-blue units get the rich-text named color red; blue units get the configured hex
        // color.
        string colorName = "red";
        if (owner.Id.Camp == BattleCamp.BlueParticipant)
        {
            colorName = "#" + ColorUtility.ToHtmlStringRGBA(蓝方名字颜色);
        }

        if (GameUtils.TryReadDic(dic, (byte)BattleParameterCode.EffectType, out EffectTypeCode effectType))
        {
            AppendMessage("<color=" + colorName + ">" + owner.Name + "</color>使用群体技能[" + effectType.ToString() + "]");
        }
    }

    private void 解析离场行为(Dictionary<byte, object> dic, ref string message)
    {
        if (!TryGetOwner(dic, out BattleClientUnitSnapshot owner))
        {
            Debug.LogFormat("未找到owner");
            return;
        }
    }

    /// <summary>
    /// Handles BuffChange entries: reports a show-type trigger, any HP change and death, then
    /// replaces the unit's buffs. Entries whose owner is not found are dropped without a log line.
    /// </summary>
    private void UpdateUnit(Dictionary<byte, object> dic)
    {
        if (!TryGetOwner(dic, out BattleClientUnitSnapshot owner))
        {
            return;
        }
        string colorName = "red";
        if (owner.Id.Camp == BattleCamp.BlueParticipant)
        {
            colorName = "#" + ColorUtility.ToHtmlStringRGBA(蓝方名字颜色);
        }

        // NoBind and Invalid are left out; any other show type is printed by its enum name.
        if (GameUtils.TryReadDic(dic, (byte)BattleParameterCode.ShowType, out BattleShowTypeCode su) && su != BattleShowTypeCode.NoBind && su != BattleShowTypeCode.Invalid)
        {
            AppendMessage(string.Format("<color={0}>{1}</color>触发了<color=orange>{2}</color>", colorName, owner.Name, su));
        }
        // Same delta rule as hits, but each line here carries the colored unit name.
        if (TryParse(dic, BattleParameterCode.Hp, out int shp))
        {
            int change = shp - owner.Hp;
            if (change != 0)
            {
                SetNewHp(owner, shp);
                if (change > 0)
                {
                    AppendMessage(string.Format("<color={0}>{1}</color>血量+{2}", colorName, owner.Name, change));
                }
                else
                {
                    AppendMessage(string.Format("<color={0}>{1}</color>血量{2}", colorName, owner.Name, change));
                }
            }
            if (owner.Hp <= 0)
            {
                AppendMessage("<color=" + colorName + ">" + owner.Name + "</color>死亡了");
            }
        }

        TryParse(dic, BattleParameterCode.SpeechBubbles, out string m);

        if (TryParse(dic, BattleParameterCode.Buffs, out Dictionary<byte, byte> bus))//buff
        {
            // The unit's old buff map is replaced by reference, not merged.
            owner.Buffs = bus;
        }
    }

    /// <summary>
    /// Example: with an empty buffer, "A" gives "A"; adding "B" then gives "A，B".
    /// </summary>
    private void AppendMessage(string str)
    {
        if (string.IsNullOrEmpty(battleMessage))
        {
            battleMessage = str;
            return;
        }

        battleMessage += "，" + str;
    }

    /// <summary>
    /// Casts the boxed value directly: a present key of another type throws instead of returning
    /// false; only a missing key returns false with default(T).
    /// </summary>
    private bool TryParse<T>(Dictionary<byte, object> dic, BattleParameterCode key, out T target)
    {
        if (dic.TryGetValue((byte)key, out object data))
        {
            target = (T)data;
            return true;
        }

        target = default;
        return false;
    }
    /// <summary>
    /// Resolves the SourceEnt id to a snapshot; returns false when the key is missing, the id is
    /// not valid, or no snapshot has that id.
    /// </summary>
    protected bool TryGetOwner(Dictionary<byte, object> dic, out BattleClientUnitSnapshot bu)
    {
        bu = null;
        if (!dic.TryGetValue((byte)ParameterCode.SourceEnt, out object o))
        {
            return false;
        }

        // Throws if the stored value is not a BattleUnitId.
        var battleUnitId = (BattleUnitId)o;
        if (!battleUnitId.IsValid())
        {
            return false;
        }
        // Matching uses BattleUnitId's == operator.
        bu = Snapshots.FirstOrDefault(p => p.Id == battleUnitId);
        if (bu == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same lookup as TryGetOwner, read from the BattleParameterCode.Target key instead.
    /// </summary>
    protected bool TryGetTarget(Dictionary<byte, object> dic, out BattleClientUnitSnapshot bu)
    {
        bu = null;
        if (!dic.TryGetValue((byte)BattleParameterCode.Target, out object o))
        {
            return false;
        }

        var battleUnitId = (BattleUnitId)o;
        if (!battleUnitId.IsValid())
        {
            return false;
        }

        bu = Snapshots.FirstOrDefault(p => p.Id == battleUnitId);
        if (bu == null)
        {
            return false;
        }

        return true;
    }
}
