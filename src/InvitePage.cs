/*
 * Adds nothing to ScreenBase; the panel only shows and hides it.
 */
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using Backend.Service;
using UnityEngine;
using UnityEngine.UI;

public class InvitePage : ScreenBase {

}
