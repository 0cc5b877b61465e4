/*
 * When an opposing card damages a Fledgling card on this card's side, this card strikes back at
 * the attacker. Any Deathtouch this card has is negated for the counter-attack only, so the return
 * strike deals ordinary damage.
 */
using System.Collections;
using DiskCardGame;
using UnityEngine;

namespace MelnoTro;

public class ProtectiveParent : AbilityBehaviour
{
    public static Ability ability;

    public override Ability Ability => ability;

    public static void Init()
    {
        ability = SigilSetupUtility.MakeNewSigil("Protective Parent",
            "When owner's cards with Fledgling sigil are struck, bearer of this sigil strikes the attacker.",
            "Few things inspire more awe and fear than a protective parent.", typeof(ProtectiveParent), new() {AbilityMetaCategory.Part1Rulebook}, 2, true, false, "sauriamother").ability;
    }

    public override bool RespondsToOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
    {
        // The attacker must be a real card on the other side, and the damaged card must be on this
        // card's side. Damage between cards on the same side never triggers this.
        return Util.CheckReal(Card) && Util.CheckReal(attacker) && attacker.OpponentCard != Card.OpponentCard && target.OpponentCard == Card.OpponentCard && target.HasAbility(Ability.Evolve);
    }

    public override IEnumerator OnOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
    {
        Card.Anim.StrongNegationEffect();

        CardModificationInfo info = null;

        if (Card.HasAbility(Ability.Deathtouch))
        {
            info = new();

            info.negateAbilities.Add(Ability.Deathtouch);

            Card.AddTemporaryMod(info);
        }

        yield return Util.AttackCard(Card.Slot, attacker.Slot);

        // info is non-null only when Deathtouch was negated above, so only that temporary modifier
        // is removed.
        if (info != null) Card.RemoveTemporaryMod(info);

        yield return new WaitForSeconds(0.25f);

        yield return LearnAbility(0.3f);
    }
}
