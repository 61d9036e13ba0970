/*
 * Control-setup screen that builds one ControlIdentifier card per human player. With up to two
 * players the cards stack in a centred column; with three or more, player 0 sits on the left and
 * the rest stack on the right. Show resets playersSetup to 1 and rebuilds the cards, so only the
 * first starts active. Continue moves on to mode selection.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public sealed class ControlsPanel : MenuPanel
{
    public UIButtonKeys continueButton;
    public ControlIdentifier controlPrefab;
    public UIAnchor center;
    public float spacing = 15f;
    public GameObject identifierParent;
    public UILabel errMessage;
    float timer;

    List<ControlIdentifier> identifiers;
    int playersSetup;

    public override Menus MenuType { get{ return Menus.ControlSetup; } }

    public override void Show(int delta)
    {
        base.Show(delta);
        UICamera.selectedObject = continueButton.gameObject;
        // Cards whose index is below playersSetup are shown active; the rest show the join prompt.
        playersSetup = 1;
        timer = 10f;
        RecreateIdentifiers();

    }

    private void RecreateIdentifiers()
    {
        DestroyAllIdentifiers();
        CreateIdentifiers();
        
    }

    private void CreateIdentifiers()
    {
        identifiers = new List<ControlIdentifier>();
        PersistentData persist = PersistentData.Sing;
        List<PlayerData> players = persist.HumanPlayers;
        if (players.Count <= 2)
        {
            float space = 0f;
            for (int p = 0; p < players.Count; p++)
            {
                ControlIdentifier ci = controlPrefab.InstantiateToParentLocal(identifierParent.transform);
                ci.ChooseController(players[p].id, playersSetup > p);
                // space grows by half a card before placing it and half after, so cards sit
                // spacing plus 100 units apart edge to edge. For example, two 50-unit cards with
                // spacing 15 are centred at 82.5 and 247.5, 165 apart.
                space += (ci.sprite.GetAtlasSprite().inner.height * ci.ScaleMultiplier + spacing + 100f) * 0.5f;
                ci.transform.localPosition += space * Vector3.down;
                space += (ci.sprite.GetAtlasSprite().inner.height * ci.ScaleMultiplier + spacing + 100f) * 0.5f;
                identifiers.Add(ci);
            }
            // Shifting every card up by half the total height centres the column on the parent.
            for (int p = 0; p < players.Count; p++)
                identifiers[p].transform.localPosition += space * 0.5f * Vector3.up;
        }
        else
        {
            ControlIdentifier ci = controlPrefab.InstantiateToParentLocal(identifierParent.transform);
            ci.ChooseController(0, true);
            // Player 0's card is fixed at 150 units left of centre (200 left plus -50 right) and
            // is always active.
            ci.transform.localPosition += 200f * Vector3.left + -50f * Vector3.right;
            identifiers.Add(ci);
            float space = 0f;
            for (int p = 1; p < players.Count; p++)
            {
                ControlIdentifier ci2 = controlPrefab.InstantiateToParentLocal(identifierParent.transform);
                ci2.ChooseController(players[p].id, playersSetup > p);
                space += (ci2.sprite.GetAtlasSprite().inner.height * ci2.ScaleMultiplier + spacing + 100f) * 0.5f;
                ci2.transform.localPosition += space * Vector3.down + 150f * Vector3.right;
                space += (ci2.sprite.GetAtlasSprite().inner.height * ci2.ScaleMultiplier + spacing + 100f) * 0.5f;
                identifiers.Add(ci2);
            }
            for (int p = 1; p < players.Count; p++)
                identifiers[p].transform.localPosition += space * 0.5f * Vector3.up;
        }
    }

    private void DestroyAllIdentifiers()
    {
        // There is nothing to destroy before the first Show.
        if (identifiers == null)
            return;
        identifiers.ForEach(i => DestroyImmediate(i.gameObject));
        identifiers = new List<ControlIdentifier>();
    }

    void Update()
    {
        // Every frame re-enables all cards and the continue button, and hides the error message.
        identifiers.ForEach(id => id.gameObject.SetActive(true));
        errMessage.gameObject.SetActive(false);
        continueButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Copies controller channels and controllers along the player list around the detached player,
    /// then reduces playersSetup by one and rebuilds the cards.
    /// </summary>
    private void DetachPlayer(PlayerData playerToDetach)
    {
        int playerIndex = 0;
        for (int p = 0; p < playersSetup; p++)
        {
            PlayerData player = PersistentData.Sing.players[playerIndex];
            if (player == playerToDetach)
                p++;
            player.controllerChannel = PersistentData.Sing.players[p].controllerChannel;
            player.controller = PersistentData.Sing.players[p].controller;
            playerIndex++;
        }
        playersSetup--;
        RecreateIdentifiers();
    }

    private void Continue()
    {
        PersistentData.Sing.Menu = Menus.ModeSelect;
    }
}
