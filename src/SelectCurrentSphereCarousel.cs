/*
 * Carousel subtype that declares no members of its own.
 */
using DG.Tweening;
using CaltaLia;
using TMPro;
using UnityEngine;

public class SelectCurrentSphereCarousel : Carousel
{
}
