/*
 * Toggles the fish's facing each time Flip is called and copies the stored flag onto the armature.
 */
using UnityEngine;
using Bone2D;
 
 public class FishMove : MonoBehaviour
 {
     public Armature armature;
     public bool isFlip;

     public void Flip()
     {
         if(isFlip)
         {
             isFlip = false;
         }
         else
         {
             isFlip = true;
         }
 
         armature.flipX = isFlip;
     }
 }
