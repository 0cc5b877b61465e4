/*
 * Registers a special ability and supplies a coroutine in which each living card carrying it, on
 * the board side chosen by the victim's OpponentCard flag, attacks the victim's slot in turn.
 */
using DiskCardGame;
using InscryptionAPI;
using InscryptionAPI.Card;
using System.Collections;
using System.Collections.Generic;

namespace MelnoTro
{
    public class BleedingA : SpecialCardBehaviour
    {
        public static SpecialTriggeredAbility ability;

        public static void Init() => ability = SpecialTriggeredAbilityManager.Add("Sauria", "BleedingA", typeof(BleedingA)).Id;

        public static IEnumerator CheckBleedingA(PlayableCard victim)
        {
            if (victim != null && !victim.Dead)
            {
                List<CardSlot> members = Singleton<BoardManager>.Instance.GetSlots(victim.OpponentCard).FindAll(x =>
                    x.Card != null && !x.Card.Dead && x.Card.HasSpecialAbility(ability));
                // The victim is re-checked on every pass, so once it dies or becomes null the
                // remaining members do not attack.
                for (int i = 0; i < members.Count && victim != null && !victim.Dead; i++)
                {
                    yield return Util.AttackCard(members[i], victim.slot);
                }
                members = null;
            }
            yield break;
        }
    }
}
