/*
 * Runs one row of blocks around x = 0: random blocks spawn beyond either end, slide inward each
 * frame until they are packed into slots beside the centre, and a tap removes the run of same-type
 * neighbours. The LinkedList holds blocks left to right, an order that the spawn limits, the
 * packing and the match search all rely on. Removed blocks are unlinked and passed to
 * OnBlocksRemoved with the press position. Sliding runs while a game plays, and refills also need
 * interaction to be allowed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace Game {
  [Serializable]
  public class BlockSpawnData {
    public Block block;
    /// <summary>
    /// Relative weight: rates 3 and 1 pick the first entry three times in four.
    /// </summary>
    public int spawnRate;
  }

  public class BlockMatcherLine : MonoBehaviour {
    public delegate void BlockRemovalEvent(List<Block> blocksToRemove, Vector2 screenClickPoint);

		public float blockWidth = 80f;
    public float blockPullSpeed = 3f;

		public int maxBlocksForLeftSide = 4;
		public int maxBlocksForRightSide = 4;

		public float blockRefillInterval = 1f;

		public List<BlockSpawnData> blockPool = new List<BlockSpawnData>();

		private float timeUntilBlockRefill;
		private float halfBlockWidth = 40f;
		private LinkedList<Block> blocks = new LinkedList<Block>();

		public event BlockRemovalEvent OnBlocksRemoved;

		void Awake() {
			halfBlockWidth = blockWidth / 2;

			timeUntilBlockRefill = blockRefillInterval;
		}

    void Update() {
      if(GameControl.isPlayingGame()) {
        PullBlocks();
        if(GameControl.canInteractWithGame()) {
          TryToRefillBlock();
        }
      }
    }

		public void AddBlockToHead(Block b = null) {
			if(b == null) {
				b = InstantiateRandomBlock();
			}

			b.container = this;
			Vector3 pos = b.transform.localPosition;
			// With defaults this is -40 - 4*80 = -360, one slot past the fourth left slot at -280.
			pos.x = -halfBlockWidth - maxBlocksForLeftSide * blockWidth;
			b.transform.localPosition = pos;

			blocks.AddFirst(b);
		}

		public void AddBlockToLast(Block b = null) {
			if(b == null) {
				b = InstantiateRandomBlock();
			}

			b.container = this;
			Vector3 pos = b.transform.localPosition;
      pos.x = halfBlockWidth + maxBlocksForRightSide * blockWidth;
			b.transform.localPosition = pos;

			blocks.AddLast(b);
		}

		public void AddRandomBlockToHead() {
			AddBlockToHead(null);
		}

		public void AddRandomBlockToLast() {
			AddBlockToLast(null);
		}

		void TryToRefillBlock() {
			timeUntilBlockRefill -= Time.deltaTime;
			if(timeUntilBlockRefill <= 0f) {

				// A side accepts a block only once its outermost block is inside its last slot:
				// with defaults the left limit is -279, so a head block at -280 or further out
				// keeps the left side full.
				float leftLimit = -(halfBlockWidth + (maxBlocksForLeftSide - 1) * blockWidth - 1f);
				float rightLimit = halfBlockWidth + (maxBlocksForRightSide - 1) * blockWidth - 1f;

				bool canAddToLeft = maxBlocksForLeftSide > 0 && (blocks.First == null || blocks.First.Value.transform.localPosition.x > leftLimit);
				bool canAddToRight = maxBlocksForRightSide > 0 && (blocks.Last == null || blocks.Last.Value.transform.localPosition.x < rightLimit);

				int decision = 0;

				if(canAddToLeft && canAddToRight) {
					// Integer Range(0,2) yields 0 or 1, which maps to -1 for the head or +1 for
					// the tail.
					decision = UnityEngine.Random.Range(0,2) * 2 - 1;
				} else if(canAddToLeft) {
					decision = -1;
				} else if(canAddToRight) {
					decision = 1;
				}

				if(decision < 0) {
					AddBlockToHead(null);
				} else if(decision > 0) {
					AddBlockToLast(null);
				}

				// With both sides full the timer is left expired, so a block is added on the first
				// frame a side opens.
				if(decision != 0) {
					timeUntilBlockRefill = blockRefillInterval;
				}

			}
		}

		Block InstantiateRandomBlock() {
			int sum = 0;
			for(int i = 0; i < blockPool.Count; i++) {
				sum += blockPool[i].spawnRate;
			}

			// Cumulative weights: rates 3 and 1 give sum 4, a choice of 0 to 2 picks the first
			// entry and 3 picks the second; a pool summing to 0 returns null.
			int choice = UnityEngine.Random.Range(0, sum);
			int offset = 0;

			for(int i = 0; i < blockPool.Count; i++) {
				offset += blockPool[i].spawnRate;
				if(choice < offset) {
					return Instantiate(blockPool[i].block, transform);
				}
			}

			return null;
		}

    void PullBlocks() {
      LinkedListNode<Block> innermostLeft = null;
      LinkedListNode<Block> innermostRight = null;

      LinkedListNode<Block> it = blocks.First;
      // Stops at the first block right of x = 0, leaving innermostLeft as the last block at or
      // left of centre.
      while(it != null) {
        if(it.Value.transform.localPosition.x <= 0f) {
          innermostLeft = it;
        } else if(innermostRight == null) {
          innermostRight = it;
          break;
        }
        it = it.Next;
      }

      // patch position off left-side blocks
      it = innermostLeft;
      // Walking outward, each block moves blockPullSpeed units per frame toward its slot without
      // passing it: -40, then -120, then -200, so the blocks pack without overlap.
      float leftLimit = -halfBlockWidth;
      while(it != null) {
        Vector3 pos = it.Value.transform.localPosition;
        if(pos.x < leftLimit) {
          pos.x += blockPullSpeed;
          if(pos.x > leftLimit) pos.x = leftLimit;
          it.Value.transform.localPosition = pos;
        }

        leftLimit -= blockWidth;

        it = it.Previous;
      }

      // patch position off right-side blocks
      it = innermostRight;
      float rightLimit = halfBlockWidth;
      while(it != null) {
        Vector3 pos = it.Value.transform.localPosition;
        if(pos.x > rightLimit) {
          pos.x -= blockPullSpeed;
          if(pos.x < rightLimit) pos.x = rightLimit;
          it.Value.transform.localPosition = pos;
        }

        rightLimit += blockWidth;

        it = it.Next;
      }
    }

    public void OnBlockClicked(Block b, PointerEventData eventData) {
      if(GameControl.canInteractWithGame()) {
        LinkedListNode<Block> it = blocks.Find(b);
        if(it != null) {
          Block.BlockType blockType = it.Value.type;

          // get the range we need to remove
          LinkedListNode<Block> nodeBound = it;
          LinkedListNode<Block> rangeStart = it;
          // Walks left to the start of the same-type run, then removes rightward until the type
          // changes: in A A B A, tapping either A before B removes both.
          while(nodeBound != null) {
            if(nodeBound.Value.type != blockType) break;
            rangeStart = nodeBound;
            nodeBound = nodeBound.Previous;
          }

          List<Block> blocksToRemove = new List<Block>();

          it = rangeStart;
          while(it != null) {
            if(it.Value.type != blockType) break;
            blocksToRemove.Add(it.Value);

            LinkedListNode<Block> removingItem = it;
            it = it.Next;
            blocks.Remove(removingItem);
          }

          // Blocks are only unlinked here, not destroyed, before subscribers get them.
          if(OnBlocksRemoved != null) {
            OnBlocksRemoved(blocksToRemove, eventData.pressPosition);
          }
        }
      }
    }
  }
}
