/*
 * At each turn end where playerTurnEnd is false, a card with this sigil heals every other living,
 * wounded card in the row chosen by !Card.OpponentCard by 1 Health. Init stores the registered
 * sigil id in the static field that Ability returns. RespondsToTurnEnd and OnTurnEnd use the same
 * slot filter, so the coroutine runs only when there is something to heal.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace MelnoTro
{
    public class Caretaker : AbilityBehaviour
    {
        public static Ability ability;

        public static void Init()
        {
            ability = SigilSetupUtility.MakeNewSigil(
                name: "Caretaker",
                rulebookDescription: "At the end of the turn, all other cards on the owner's side of board heal 1 Health while a card bearing this sigil is alive.",
				flavorText: "It tends to their wounds.",
				t: typeof(Caretaker),
                tex: "sauriahealall").ability;
        }

        public override Ability Ability => ability;

        public override bool RespondsToTurnEnd(bool playerTurnEnd)
        {
            // Skips the bearer itself and any card already at MaxHealth, so a row of full-health
            // allies never triggers.
            if (!playerTurnEnd && Util.CheckReal(Card, true, true))
            {
                return Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard).FindAll(
                    (CardSlot x) => Util.CheckReal(x.Card, true, true) && x.Card != Card && x.Card.Health < x.Card.MaxHealth).Count > 0;
            }
            return false;
        }

        public override IEnumerator OnTurnEnd(bool playerTurnEnd)
        {
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
            yield return new WaitForSeconds(0.15f);

            foreach (CardSlot cardSlot in Singleton<BoardManager>.Instance.GetSlots(!Card.OpponentCard))
            {
                // For example, with allies at 1/3 and 2/2, the first heals to 2/3 and the second
                // is skipped, so there is only one 0.3s pause.
                if (cardSlot && Util.CheckReal(cardSlot.Card, true, true) && cardSlot.Card != Card && cardSlot.Card.Health < cardSlot.Card.MaxHealth)
                {
                    Card.Anim.LightNegationEffect();
                    cardSlot.Card.Anim.LightNegationEffect();
                    cardSlot.Card.HealDamage(1);
                    yield return new WaitForSeconds(0.3f);
                }
            }

			yield return this.LearnAbility(0f);

			yield break;
        }
    }
}
