/*
 * Models one board cell, with its type, value, cost, six neighbour slots, a timer and open and
 * reborn counters, packed to and from a fixed 18-short record. The POINT extensions classify types
 * by enum ranges and decide which reborn actions apply to a node. Text and flag members read the
 * current character through uGUIMenu.Chara[uGUIMenu.Index] and the game system. Node is a struct,
 * so PointOpen, Reborn, GetRebornValue and UseResetStone change only the variable or array element
 * they are called on.
 */
using System;
using System.Linq;
using UnityEngine;

namespace uGUI
{
    [Serializable]
    public struct Node
    {
        public POINT Type;
        public int Value;
        public int Cost;
        public int ClearCost;
        public int[] Edge;
        public DateTime Time;
        public int Range;

        public int OpenNum;
        public int Count;

        private bool m_ClearFlag;

        /// <summary>
        /// Record layout: 0 type, 1 value, 2 cost, 3 clear flag (non-zero means cleared), 4-9
        /// edges, 10-15 year to second, 16 OpenNum, 17 Count. ClearCost starts equal to Cost until
        /// Board.SetCost recomputes it; the DateTime constructor throws on invalid parts such as
        /// month 0.
        /// </summary>
        public Node(System.Collections.Generic.IEnumerable<short> d)
        {
            var data = d.ToArray();
            Type = (POINT)data[0];
            Value = data[1];
            ClearCost = Cost = data[2];
            m_ClearFlag = (data[3] == 0) ? false : true;
            Edge = new int[] { data[4], data[5], data[6], data[7], data[8], data[9] };
            Time = new DateTime(data[10], data[11], data[12], data[13], data[14], data[15]);
            Range = 0;
            OpenNum = data[16];
            Count = data[17];
        }
        public Node(short[] data)
        {
            Type = (POINT)data[0];
            Value = data[1];
            ClearCost = Cost = data[2];
            m_ClearFlag = (data[3] == 0) ? false : true;
            Edge = new int[] { data[4], data[5], data[6], data[7], data[8], data[9] };
            Time = new DateTime(data[10], data[11], data[12], data[13], data[14], data[15]);
            Range = 0;
            OpenNum = data[16];
            Count = data[17];
        }

        /// <summary>
        /// Writes fields in the order the constructors read them; the flag comes from the ClearFlag
        /// property, so START and script nodes save their derived value.
        /// </summary>
        public short[] GetArray
        {
            get
            {
                return new short[]
                {
                    (short) Type,
                    (short) Value,
                    (short) Cost,
                    (short) ((ClearFlag == false) ? 0 : 1),
                    (short) Edge[0],
                    (short) Edge[1],
                    (short) Edge[2],
                    (short) Edge[3],
                    (short) Edge[4],
                    (short) Edge[5],
                    (short) Time.Year,
                    (short) Time.Month,
                    (short) Time.Day,
                    (short) Time.Hour,
                    (short) Time.Minute,
                    (short) Time.Second,
                    (short) OpenNum,
                    (short) Count
                };
            }
        }

        public bool ClearFlag
        {
            // START is always cleared and script nodes count as cleared once OpenFlag(5) holds;
            // only other types read the stored flag, which is all the setter writes.
            get { return (Type == POINT.START) ? true : Type.isScript() ? OpenFlag(5) : m_ClearFlag; }
            set { m_ClearFlag = value; }
        }

        public int GetCost
        {
            // Zero once cleared or while cheat mode is on, otherwise the stored Cost.
            get { return !ClearFlag ? GrowthBoardMenu.CheatMode ? 0 : Cost : 0; }
        }

        public bool OpenFlag(int id)
        {
            // Skill nodes that are not change skills also need their item skill unlocked; after
            // that the node opens once board counter id has reached OpenNum.
            if (Type.isSkill() && !isChangeSkill && !Glb.Wk.game_system.GetItemSkillOpenFlag(Value)) return false;
            return Glb.Wk.game_system.GetBoardOpenHensu(id) >= OpenNum;
        }

        public string GetNotOpenText(int id)
        {
            // Uses the same unlock test as OpenFlag to choose the message naming the skill over
            // the general one.
            if (Type.isSkill() && !isChangeSkill && !Glb.Wk.game_system.GetItemSkillOpenFlag(Value)) return string.Format(PrefabData.TEXT(38), Glb.Wk.game_system.GetItemSkillName(Value));
            return string.Format(PrefabData.TEXT(8));
        }

        /// <summary>
        /// Short cell label: status nodes show +Value, skill nodes show the current character's
        /// level, with 0 shown as 1.
        /// </summary>
        public string GetNodeText()
        {
            switch (Type)
            {
                case POINT.NONE:
                case POINT.START:
                case POINT.ITEM:
                    return string.Empty;
                case POINT.STR:
                    return string.Format("+{0}", Value);
                case POINT.VIT:
                    return string.Format("+{0}", Value);
                case POINT.INT:
                    return string.Format("+{0}", Value);
                case POINT.SPD:
                    return string.Format("+{0}", Value);
                case POINT.HP:
                    return string.Format("+{0}", Value);
                case POINT.MP:
                    return string.Format("+{0}", Value);
                default:
                    if (Type.isSkill())
                    {
                        int lv = GetValue();
                        if (lv == 0) lv = 1; 
                        if (ClearFlag)
                        {
                            return string.Format("Lv{0}", lv);
                        }
                        else
                        {
                            return Glb.Wk.game_system.HasSkill(uGUIMenu.Chara[uGUIMenu.Index].ID, Value)
                                ? string.Format("Lv{0}", lv)
                                : string.Format("Lv{0}", lv);
                        }
                    }
                    return string.Empty;
            }
        }

        public string GetText()
        {
            switch (Type)
            {
                case POINT.NONE:
                case POINT.START:
                    return string.Empty;
                case POINT.STR:
                    return string.Format("STR +{0}", Value);
                case POINT.VIT:
                    return string.Format("VIT +{0}", Value);
                case POINT.INT:
                    return string.Format("INT +{0}", Value);
                case POINT.SPD:
                    return string.Format("SPD +{0}", Value);
                case POINT.HP:
                    return string.Format("HP +{0}", Value);
                case POINT.MP:
                    return string.Format("MP +{0}", Value);
                case POINT.SCRIPT:
                case POINT.SCRIPT2:
                    // Locked and unlocked scenario texts are both indexed by Value; ClearFlag
                    // picks which one.
                    return string.Format("{0}", !ClearFlag ? gameSystem.Scenario_Text_Lock[Value] : gameSystem.Scenario_Text[Value]);
                case POINT.ITEM:
                    return string.Format("{0}", (Glb.Wk.game_system.GetItemName(Value)));
                default:
                    int lv = GetValue();
                    if (lv <= 0) lv = 1;
                    // Support skills keep one text entry per level after Value, so Value 100 at
                    // level 3 reads entry 102; other skills read entry Value.
                    if(Glb.Wk.game_system.IsSupportSkill(Value))
                    {
                        return Glb.Wk.game_system.GetSkillText(uGUIMenu.Chara[uGUIMenu.Index].ID, Value + lv - 1);
                    }
                    return Glb.Wk.game_system.GetSkillText(uGUIMenu.Chara[uGUIMenu.Index].ID, Value);
            }
        }

        public int GetValue()
        {
            // Skill nodes report the current character's level of skill Value; every other type
            // reports Value.
            return (Type.isSkill()) ? Glb.Wk.game_system.GetSkillLevel(uGUIMenu.Chara[uGUIMenu.Index].ID, Value) : Value;
        }

        public void PointOpen()
        {
            // Cleared nodes, START included, are left as they are; otherwise the node becomes free
            // and its timer moves one hour ahead.
            if (ClearFlag) return;
            if (Type != POINT.START) ClearFlag = true;
            Cost = 0;
            Time = DateTime.Now;
            Time = Time.AddHours(1);
        }

        public int RebornValue { get { return Glb.Wk.game_system.GetRebornValue(Type, Count); } }

        /// <summary>
        /// Returns the old Value and, as a side effect, adds RebornValue (computed with the old
        /// Count) and raises Count, capped at 30. Example: Value 10, RebornValue 2, Count 3 returns
        /// 10 and leaves Value 12, Count 4.
        /// </summary>
        public int GetRebornValue
        {
            get
            {
                var l = Value;
                Value += RebornValue;
                Count++;
                if (Count > 30)
                {
                    Count = 30;
                }
                return l;
            }
        }

        public void Reborn(RebornData data)
        {
            if (Type == POINT.ITEM) return;
            // Element rebirth keeps the position inside a 30-wide band and moves it into the
            // element's band: Value 47 becomes 17 for FIRE, 47 for WATER, 77 for WIND. Other
            // action types change only the timer; item nodes change nothing.
            switch (data.Type)
            {
                case POINT.FIRE:
                    Type = POINT.FIRE;
                    Value = Value % 30;
                    break;
                case POINT.WATER:
                    Type = POINT.WATER;
                    Value = Value % 30 + 30;
                    break;
                case POINT.WIND:
                    Type = POINT.WIND;
                    Value = Value % 30 + 60;
                    break;
            }
            Time = DateTime.Now;
            Time = Time.AddHours(1);
        }

        public void UseResetStone()
        {
            // Moves the timer back one hour, which can bring it to now or earlier and so end the
            // Reset window checked in isNotUse.
            Time = Time.AddHours(-1);
        }

        public bool isChangeSkill
        {
            get
            {
                return Glb.Wk.game_system.GetChangeSkill(Value);
            }
        }

        /// <summary>
        /// Text for a node already at its cap: format 54 with the skill name for skills, format 53
        /// with the stat label for statuses, empty otherwise.
        /// </summary>
        private string GetMaxText()
        {
            if (Type.isSkill())
            {
                return string.Format(PrefabData.TEXT(54), Glb.Wk.game_system.GetSkillName(Value), "\n");
            }
            else
            {
                switch (Type)
                {
                    case POINT.STR:
                        return string.Format(PrefabData.TEXT(53), "STR", "\n");
                    case POINT.VIT:
                        return string.Format(PrefabData.TEXT(53), "VIT", "\n");
                    case POINT.INT:
                        return string.Format(PrefabData.TEXT(53), "INT", "\n");
                    case POINT.SPD:
                        return string.Format(PrefabData.TEXT(53), "SPD", "\n");
                    case POINT.HP:
                        return string.Format(PrefabData.TEXT(53), "HP", "\n");
                    case POINT.MP:
                        return string.Format(PrefabData.TEXT(53), "MP", "\n");
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Previews applying action data to this node. Checks run in order: an unusable action
        /// gives empty text, a skill action on an element node names the resulting skill, a capped
        /// node gives the max text, and then UP or a skill-up shows the next value.
        /// </summary>
        public string GetRebornText(POINT data)
        {
            if (POINTExtentions.isNotUse(data, this)) return string.Empty;
            
            var chr = uGUIMenu.Chara[uGUIMenu.Index].ID;
            if (Type.isElement() && data.isSkill()) return string.Format(PrefabData.TEXT(52), Glb.Wk.game_system.GetSkillName(data, Value), "\n");
            if (Type.isMaxFlag(chr, Value)) return GetMaxText();
            
            if (data == POINT.UP)
            {
                if (Type.isSkill())
                {
                    int lv = Glb.Wk.game_system.GetSkillLevel(chr, Value) + 1;
                    string skillName = Glb.Wk.game_system.GetSkillName(Value);
                    Debug.Log(skillName.Length);
                    // PadRight takes a total width, so the padded name has a total width of 18.
                    // Longer names are left as they are.
                    return string.Format("{0}→Lv{1}{2}" + "\n", skillName.PadRight(18), lv, Glb.Wk.game_system.GetBoardSkillMP(chr, lv, Value));
                } // スキル
                else
                {
                    var cd = uGUIMenu.Chara[uGUIMenu.Index];
                    switch (Type)
                    {
                        case POINT.STR:
                            // The current value is right-aligned in 4 characters and then
                            // left-aligned in 14, so 120 becomes " 120" followed by 10 spaces; the
                            // new value is capped by GetMaxValue.
                            return string.Format("STR {0,-14}→STR {1,4}\n", cd.STR.ToString().PadLeft(4), GetMaxValue(chr, cd.STR));
                        case POINT.VIT:
                            return string.Format("VIT {0,-14}→VIT {1,4}\n", cd.VIT.ToString().PadLeft(4), GetMaxValue(chr, cd.VIT));
                        case POINT.INT:
                            return string.Format("INT {0,-14}→INT {1,4}\n", cd.INT.ToString().PadLeft(4), GetMaxValue(chr, cd.INT));
                        case POINT.SPD:
                            return string.Format("SPD {0,-14}→SPD {1,4}\n", cd.SPD.ToString().PadLeft(4), GetMaxValue(chr, cd.SPD));
                        case POINT.HP:
                            return string.Format("HP  {0,-14}→HP  {1,4}\n", cd.HP.ToString().PadLeft(4), GetMaxValue(chr, cd.HP));
                        case POINT.MP:
                            return string.Format("MP  {0,-14}→MP  {1,4}\n", cd.MP.ToString().PadLeft(4), GetMaxValue(chr, cd.MP));
                    }
                }// パラメータ
            }
            else if (data.isSkillUp() && Type.isSkill())
            {
                // A skill-up that matches the node's element adds two levels and any other adds
                // one, then the level is capped: level 4 with FIREUP on a FIRE node gives 6, or 5
                // when the maximum is 5.
                int lv = Glb.Wk.game_system.GetSkillLevel(chr, Value) + ((POINTExtentions.SkillCheck(data, Type)) ? 2 : 1);
                var max = Glb.Wk.game_system.GetSkillLevelMax(Value);
                if (lv >= max) lv = max;
                string skillName = Glb.Wk.game_system.GetSkillName(Value);
                return string.Format("{0}→Lv{1}{2}" + "\n", skillName.PadRight(18), lv, Glb.Wk.game_system.GetBoardSkillMP(chr, lv, Value));
            }// スキル強化

            return string.Empty;
        }

        /// <summary>
        /// Adds this node's Value to the current stat and caps it at the type's maximum: 95 + 10
        /// with a maximum of 99 gives 99.
        /// </summary>
        private int GetMaxValue(int chr, int value)
        {
            var max = Glb.Wk.game_system.GetMaxStatus(Type);
            if (value + Value >= max) return max;
            return value + Value;
        }
    }

    /// <summary>
    /// The range checks below depend on the declaration order of POINT, and each range includes
    /// both ends.
    /// </summary>
    public static class POINTExtentions
    {
        public static bool isStatus(this POINT self)
        {
            return POINT.STR <= self && self <= POINT.MP;
        }

        public static bool isScript(this POINT self)
        {
            return (self == POINT.SCRIPT || self == POINT.SCRIPT2);
        }

        public static bool isElement(this POINT self)
        {
            return POINT.FIRE <= self && self <= POINT.LIGHT;
        }

        public static bool isSkill(this POINT self)
        {
            return POINT.FIRE_IF <= self && self <= POINT.SVITAL;
        }

        public static bool isNotUse(this POINT self, Node node)
        {
            // A Reset can't be used once now has reached the node's timer, or while the game
            // system reports no reborn stone.
            if (self == POINT.Reset) return DateTime.Compare(DateTime.Now, node.Time) >= 0 || Glb.Wk.game_system.NotRebornStone();
            // Other actions are unusable unless they are UP or target a skill node. Element
            // actions also need a change-skill node of element type, and switching a node to the
            // element it already has (FIRE, WATER or WIND) is refused.
            return (self == POINT.UP || node.Type.isSkill()) == false || (
                   self.isElement() && node.isChangeSkill == false) || (
                   self.isElement() && node.Type.isElement() == false) || (
                   self == POINT.FIRE && node.Type == POINT.FIRE) || (
                   self == POINT.WATER && node.Type == POINT.WATER) || (
                   self == POINT.WIND && node.Type == POINT.WIND);
        }

        public static bool isMaxFlag(this POINT self, int chr, int value, int add = 0)
        {
            if (self.isSkill())
            {
                return Glb.Wk.game_system.GetSkillLevel(chr, value) + add >= Glb.Wk.game_system.GetSkillLevelMax(value);
            }
            // Statuses compare the entry uGUIMenu.Chara[chr] against the type's maximum, using
            // MaxHP and MaxMP for HP and MP; other types never count as capped.
            switch (self)
            {
                case POINT.STR:
                    var statusS = uGUIMenu.Chara[chr];
                    return statusS.STR >= Glb.Wk.game_system.GetMaxStatus(self);
                case POINT.VIT:
                    var statusV = uGUIMenu.Chara[chr];
                    return statusV.VIT >= Glb.Wk.game_system.GetMaxStatus(self);
                case POINT.INT:
                    var statusI = uGUIMenu.Chara[chr];
                    return statusI.INT >= Glb.Wk.game_system.GetMaxStatus(self);
                case POINT.SPD:
                    var statusSP = uGUIMenu.Chara[chr];
                    return statusSP.SPD >= Glb.Wk.game_system.GetMaxStatus(self);
                case POINT.HP:
                    var statusMHP = uGUIMenu.Chara[chr];
                    return statusMHP.MaxHP >= Glb.Wk.game_system.GetMaxStatus(self);
                case POINT.MP:
                    return uGUIMenu.Chara[chr].MaxMP >= Glb.Wk.game_system.GetMaxStatus(self);
            }
            return false;
        }

        public static bool isSkillUp(this POINT self)
        {
            return POINT.FIREUP <= self && self <= POINT.LIGHTUP;
        }

        public static bool SkillCheck(this POINT self, POINT type)
        {
            // True only when an element skill-up matches the node's element, which GetRebornText
            // turns into a gain of two levels.
            switch (self)
            {
                case POINT.FIREUP:
                    return type == POINT.FIRE;
                case POINT.WATERUP:
                    return type == POINT.WATER;
                case POINT.WINDUP:
                    return type == POINT.WIND;
                case POINT.LIGHTUP:
                    return type == POINT.LIGHT;
            }
            return false;
        }

        public static bool isUP(this POINT self)
        {
            return (self == POINT.UP || POINT.FIREUP <= self && self <= POINT.LIGHTUP);
        }
    }
}
