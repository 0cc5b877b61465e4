/*
 * Registers a sigil that fires at the end of its owner's turn, judged by the bearer's slot side.
 * It gives +1 power to each adjacent card weaker than the bearer, takes 1 power from the bearer,
 * and counts its uses toward an achievement.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using InscryptionAPI.Card;
using UnityEngine;

namespace MelnoTro;

public class Embolden : AbilityBehaviour
{
    public static Ability ability;
    public int num = 0;

    public static void Init()
    {
        ability = SigilSetupUtility.MakeNewSigil("Embolden", "At the end of the owner's turn, if there are adjacent cards with less Power than the bearer of this sigil, lose 1 Power and give 1 Power to them.", "It shares its strength with its allies.", typeof(Embolden), new(){ AbilityMetaCategory.Part1Rulebook }, 1, false, false, "sauriagiveattack", false).ability;
    }

    public override bool RespondsToTurnEnd(bool playerTurnEnd)
    {
        // Fires only when at least one neighbour is weaker, so the bearer never loses power
        // without giving any.
        return Util.CheckReal(Card) && Card.slot.IsPlayerSlot == playerTurnEnd && Singleton<BoardManager>.Instance.GetAdjacentSlots(Card.Slot).FindAll((CardSlot x) => Util.CheckReal(x.Card) && x.Card.Attack < Card.Attack).Count > 0;
    }

    public override IEnumerator OnTurnEnd(bool playerTurnEnd)
    {
        Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
        yield return new WaitForSeconds(0.15f);
        List<CardSlot> list = Singleton<BoardManager>.Instance.GetAdjacentSlots(Card.Slot);
        // Each neighbour is compared with the bearer's power before the bearer's own loss, which
        // comes after the loop. A bearer at 3 with neighbours at 1 and 2 raises them to 2 and 3,
        // then drops to 2.
        foreach (CardSlot cardSlot in list)
        {
            if (cardSlot != null && Util.CheckReal(cardSlot.Card) && cardSlot.Card.Attack < Card.Attack)
            {
                Card.Anim.LightNegationEffect();
                cardSlot.Card.Anim.LightNegationEffect();
                cardSlot.Card.temporaryMods.Add(new CardModificationInfo(1, 0));
                cardSlot.Card.OnStatsChanged();
                yield return new WaitForSeconds(0.3f);
            }
        }
        // The bearer loses exactly 1 power, however many neighbours gained.
        Card.temporaryMods.Add(new CardModificationInfo(-1, 0));
        Card.OnStatsChanged();
        Card.Anim.StrongNegationEffect();
        Card.Anim.PlaySacrificeParticles();
        // num counts triggers of this behaviour instance. From the tenth trigger on, every trigger
        // by a player card calls the achievement unlock again.
        num++;
        if (num >= 10 && !Card.OpponentCard) MelnoTroAch.AchievementsMain.Unlocked(MelnoTroAch.AchievementsSaveMain.Attack, MelnoTroAch.AchievementsMain.Attack);
        yield return LearnAbility(0f);
        yield break;
    }

    public override Ability Ability
    {
        get
        {
            return Embolden.ability;
        }
    }
}
